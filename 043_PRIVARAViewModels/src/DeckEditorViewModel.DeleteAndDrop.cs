/*
 * Removes decks, streams and segments from the deck editor, and handles products and models
 * dropped onto it. The delete paths update CaseProductStreamList and mark records for deletion,
 * and each command has a can-execute predicate that gates it. A drop carries a
 * DropCommandParameterNew. A ProductDefaults in it creates a new stream. A list of
 * ModelDeckModelsCl either replaces matching decks, adds decks to existing streams, or creates new
 * product streams. After each change, SetAddDeckMenuItemsEnabled refreshes which deck types a
 * stream still offers, and ExpandItem/CollapseItem keep the grid rows in step. The methods share
 * IsEditable, SelectedItems, ProductList and _modelTranslator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.ViewModels.DeckEditor;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.Classes;


namespace PRIVARA.ViewModels
{
    public partial class DeckEditorViewModel : PhdBaseCl<DeckEditorViewModel>, IDataGridEditorViewModel, IBasicDataGridEditorViewModel
    {
        /// <summary>
        /// Gates the delete-all command. It returns true only when the stream list exists and holds
        /// at least one stream; a null list and an empty list both give false.
        /// </summary>
        private bool CanDeleteAllProducts()
        {
            if (CaseProductStreamList == null || CaseProductStreamList.Count <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Energy factor and expense decks are reset through ResetDeck instead of being removed;
        /// every other deck type is removed with DeleteDeckFromStream. A deck with no parent stream
        /// is left untouched and nothing else runs.
        /// </summary>
        private void DeleteDeck(ProdStreamDeckCl deck)
        {
            var stream = GetParentStream(deck);
            if (stream == null)
                return;
            // CorpDeckTypesId is stored as an integer and is cast to the enum only to choose
            // between reset and removal.
            var op = (DeckTypesEnum)deck.CorpDeckTypesId;

            if (op == DeckTypesEnum.Deck_Energy_Factor || op == DeckTypesEnum.Deck_Expense)
            {
                ResetDeck(deck);
            }
            else
            {
                DeleteDeckFromStream(deck, true);
            }
            // Recomputes which deck types the stream's add menu enables, so a removed deck type
            // can be offered again.
            SetAddDeckMenuItemsEnabled(stream);
            CollapseItem(deck);
                // collapse deck rows so we don't overwrite with adjusted values
            var product = ProductList.FirstOrDefault(prod => prod.CorpProductId == stream.CorpProductId);
            AddRemoveEnergyFactorDeck(stream, product);
        }
        
        /// <summary>
        /// Finds the stream by GridId in a linear scan and handles only the first match, then
        /// returns. It drops the stream from both the view model list and the shared current case
        /// list. It then tells CaseEco to delete the stream's model decks.
        /// </summary>
        private void DeleteStream(CaseProductStreamCl stream)
        {
            for (int i = 0; i < CaseProductStreamList.Count(); i++)
            {
                if (CaseProductStreamList[i].GridId == stream.GridId)
                {
                    // A row still flagged Insert keeps that flag; only other rows are switched to
                    // Delete.
                    if (CaseProductStreamList[i].Dirty != Common.RecordStatus.Insert)
                    {
                        CaseProductStreamList[i].Dirty = Common.RecordStatus.Delete; //mark for db delete
                    }
                    // The shared current case holds its own list of CaseProductStreamStruc, so the
                    // stream is cast and removed there as well as from this view model's list.
                    CurrentCaseClass.CurrentCaseClassInstance.CaseProductStreamList.Remove((CaseProductStreamStruc)CaseProductStreamList[i]);
                    // After this Remove the index i no longer points at the same row, which is why
                    // the loop returns below instead of continuing.
                    CaseProductStreamList.Remove(CaseProductStreamList[i]);
                    CollapseItem(stream);
                    UpdateProductListEnabled();
                    RaisePropertyChanged(nameof(CaseProductStreamList));
                    // The argument, not the list row, is cast here; both carry the same GridId, so
                    // they describe the same stream.
                    var retStream = (CaseProductStreamStruc) stream;
                    var modelList = new List<IModelDeck>();
                    foreach (var deck in retStream.ProdStreamDeckList)
                    {
                        foreach (var model in deck.modelDeckList)
                        {
                            // Each model deck becomes a shallow copy flagged Delete, tagged with
                            // the stream's CorpStreamId and given a sequence of at least 1. For
                            // example, Sequence 0 or -3 becomes 1, and Sequence 4 stays 4.
                            var remModel = model.ShallowClone();
                            remModel.Sequence = Math.Max(1, model.Sequence);
                            remModel.ProdStreamId = retStream.CorpStreamId;
                            remModel.Status = Common.RecordStatus.Delete;
                            modelList.Add(remModel);
                        }
                    }
                    // The delete is sent to CaseEco only when InteractiveCase is above zero. A
                    // failed update is logged with CaseEco's LastError, and the stream stays
                    // removed from both lists.
                    if (CaseEco.Instance.InteractiveCase > 0)
                    {
                        if (!CaseEco.Instance.UpdateModelDeck(modelList))
                        {
                            LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Error, 0, 0, nameof(DeckEditorViewModel) + "." + nameof(DeleteStream), new StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Hands the deletion to the segment's parent view model. A null segment or a segment
        /// without a parent does nothing.
        /// </summary>
        private void DeleteSegment(ModelDeckSegmentCl segment)
        {
            if (segment == null || segment.ParentViewModel == null)
            {
                return;
            }
            segment.ParentViewModel.DeleteSegment(segment, false);
        }

        /// <summary>
        /// Allows deletion only when the parent has more than one segment and the segment is not
        /// published. This keeps at least one segment per parent. A null list, one segment or zero
        /// segments all give false.
        /// </summary>
        private bool CanDeleteSegment(ModelDeckSegmentCl segment)
        {
            if (segment == null || segment.ParentViewModel == null)
            {
                return false;
            }
            if (segment.ParentViewModel.ModelDeckSegmentList == null || segment.ParentViewModel.ModelDeckSegmentList.Count <= 1 || segment.IsPublished)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes every selected segment that is unpublished, has a parent and is not the only
        /// segment left in that parent. Non-segment selections are filtered out first.
        /// </summary>
        private void DeleteSelectedSegmentsExecute()
        {
            if (!IsEditable)
            {
                return;
            }
            if (SelectedItems == null)
            {
                return;
            }
            //By converting to a List, we also make it so is not enumerating SelectedItems
            var selectedSegments = SelectedItems.Where(s => s is ModelDeckSegmentCl).ToList();
            // The snapshot is walked from its end. The parent's Count is read again on every pass,
            // so if DeleteSegment shrinks the parent's list, the last remaining segment of that
            // parent is skipped. For example, with both of a parent's two segments selected, the
            // later one is deleted and the first then sees Count 1.
            for (var i = selectedSegments.Count - 1; i >= 0; i--)
            {
                var segment = selectedSegments[i] as ModelDeckSegmentCl;
                if (segment == null) continue;
                if (segment.IsPublished) continue;
                if (segment.ParentViewModel == null)
                {
                    continue;
                }
                if (segment.ParentViewModel.ModelDeckSegmentList.Count == 1) continue;
                segment.ParentViewModel.DeleteSegment(segment, false);
            }
        }

        /// <summary>
        /// Returns true as soon as one selected segment would pass the same checks the execute path
        /// uses. A read-only current case, a non-editable editor or a null selection disables the
        /// command outright.
        /// </summary>
        private bool DeleteSelectedSegmentsCanExecute()
        {
            if (CurrentCaseCl.Instance.IsReadOnly)
            {
                return false;
            }
            if (!IsEditable)
            {
                return false;
            }
            if (SelectedItems == null)
            {
                return false;
            }
            foreach (var item in SelectedItems)
            {
                if (item is ModelDeckSegmentCl segment)
                {
                    if (segment.IsPublished)
                    {
                        continue;
                    }
                    if (segment.ParentViewModel == null)
                    {
                        continue;
                    }
                    // A parent with one segment, or none, is passed over so the command stays
                    // disabled for it.
                    if (segment.ParentViewModel.ModelDeckSegmentList.Count <= 1) continue;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Decides whether a drop onto the editor is accepted. A ProductDefaults is accepted once
        /// the editor is editable and the data and target are present. Otherwise the data must be a
        /// non-empty IList&lt;object&gt;. Items that are not ModelDeckModelsCl are ignored, and one
        /// failing model rejects the whole drop.
        /// </summary>
        private bool DropProductCanExecute(DropCommandParameterNew parameter)
        {
            if (!IsEditable)
            {
                return false;
            }
            if (parameter.Data == null || parameter.TargetObject == null)
            {
                return false;
            }
            if(parameter.Data is ProductDefaults)
            {
                return true;
            }
            // for now all drops are ModelDeckModelsCl
            var modelList = parameter.Data as IList<object>;
            if (modelList == null || modelList.Count == 0)
            {
                return false;
            }
            foreach (var data in modelList)
            {
                ModelDeckModelsCl model;
                if (data is ModelDeckModelsCl)
                {
                    model = (ModelDeckModelsCl)data;
                    // The drop target must itself be a DeckEditorViewModel; its streams, stream
                    // type and _currentProducts drive every rule below.
                    var dec = parameter.TargetObject as DeckEditorViewModel;
                    if (dec == null)
                    {
                        return false;
                    }
                    // A model already used by any deck in any stream of the target is rejected, so
                    // one ModelDeckId appears at most once in the editor.
                    if (dec.CaseProductStreamList.Any(z => z.ProdStreamDeckList.Any(x => x.ModelDeckId == model.ModelDeckId)))
                    {
                        return false;
                    }

                    // For types outside expense, energy factor and static variable, at least one
                    // stream must offer the type as an enabled add-menu item. The loop breaks on
                    // the first offer and returns false on reaching the last stream without one.
                    // An empty stream list skips this check.
                    if (model.DeckTypesId != (int)DeckTypesEnum.Deck_Expense && model.DeckTypesId != (int)DeckTypesEnum.Deck_Energy_Factor &&
                        model.DeckTypesId != (int)DeckTypesEnum.Deck_Expense && model.DeckTypesId != (int)DeckTypesEnum.Deck_StaticVariable)
                    {
                        for (int i = 0; i < dec.CaseProductStreamList.Count; i++)
                        {
                            if (dec.CaseProductStreamList[i].AddDeckMenuItems.FirstOrDefault(x => x.Value == model.DeckTypesId && x.IsEnabled) != null)
                                break;
                            if (i == dec.CaseProductStreamList.Count - 1)
                            {
                                return false;
                            }
                        }
                    }

                    // On an Exp editor, price and percent differential models must belong to a
                    // product in _currentProducts. Apart from that, only expense, price and
                    // percent differential types are accepted.
                    if (dec.StreamType == StreamTypeEnum.Exp)
                    {
                        if (model.DeckTypesId == (int)DeckTypesEnum.Deck_Price || model.DeckTypesId == (int)DeckTypesEnum.Deck_Percent_Differential)
                        {
                            if (!dec._currentProducts.Contains(model.ProductLabel))
                            {
                                return false;
                            }
                        }
                        if (model.DeckTypesId != (int)DeckTypesEnum.Deck_Expense && model.DeckTypesId != (int)DeckTypesEnum.Deck_Expense &&
                            model.DeckTypesId != (int)DeckTypesEnum.Deck_Price && model.DeckTypesId != (int)DeckTypesEnum.Deck_Percent_Differential &&
                            model.DeckTypesId != (int)DeckTypesEnum.Deck_Expense)
                        {
                            return false;
                        }
                    }
                    // On a Shr editor, the same current-product rule applies. The accepted types
                    // widen to shrinkage percent, expense, price, percent differential and energy
                    // factor.
                    if (dec.StreamType == StreamTypeEnum.Shr)
                    {
                        if (model.DeckTypesId == (int)DeckTypesEnum.Deck_Price || model.DeckTypesId == (int)DeckTypesEnum.Deck_Percent_Differential)
                        {
                            if (!dec._currentProducts.Contains(model.ProductLabel))
                            {
                                return false;
                            }
                        }
                        if (model.DeckTypesId != (int)DeckTypesEnum.Deck_Shrinkage_Percent && model.DeckTypesId != (int)DeckTypesEnum.Deck_Expense &&
                            model.DeckTypesId != (int)DeckTypesEnum.Deck_Price && model.DeckTypesId != (int)DeckTypesEnum.Deck_Percent_Differential &&
                            model.DeckTypesId != (int)DeckTypesEnum.Deck_Expense && model.DeckTypesId != (int)DeckTypesEnum.Deck_Energy_Factor)
                        {
                            return false;
                        }
                    }
                    // On a Tax editor, an existing stream for the model's product must offer the
                    // type as enabled. In any case, only static variable and expense types pass.
                    if (dec.StreamType == StreamTypeEnum.Tax)
                    {
                        if (dec.CaseProductStreamList.Any(x => x.CorpProductId == model.CorpProductId))
                        {
                            var caseStream = dec.CaseProductStreamList.FirstOrDefault(x => x.CorpProductId == model.CorpProductId);
                            if (caseStream != null && !caseStream.AddDeckMenuItems.Any(x => x.IsEnabled && x.Value == model.DeckTypesId))
                            {
                                return false;
                            }
                        }
                        if (model.DeckTypesId != (int)DeckTypesEnum.Deck_StaticVariable && model.DeckTypesId != (int)DeckTypesEnum.Deck_Expense)
                        {
                            return false;
                        }
                    }

                    // Types outside the expense, static variable and energy factor group are
                    // accepted only when a stream for their product exists. The continue skips the
                    // final product-level check below.
                    if (model.DeckTypesId != (int)DeckTypesEnum.Deck_Expense && model.DeckTypesId != (int)DeckTypesEnum.Deck_StaticVariable &&
                        model.DeckTypesId != (int)DeckTypesEnum.Deck_Expense && model.DeckTypesId != (int)DeckTypesEnum.Deck_Expense &&
                        model.DeckTypesId != (int)DeckTypesEnum.Deck_Energy_Factor && model.DeckTypesId != (int)DeckTypesEnum.Deck_Expense)
                    {
                        if (dec.CaseProductStreamList.Any(x => x.CorpProductId == model.CorpProductId))
                        {
                            continue;
                        }
                        return false;
                    }
                    // For the expense, static variable and energy factor group, any deck already
                    // carrying this CorpProductId in any stream rejects the drop.
                    if (dec.CaseProductStreamList.Any(z => z.ProdStreamDeckList.Any(x => x.CorpProductId == model.CorpProductId)))
                    {
                        return false;
                    }
                }
            }
            // Reached when every model passed, or when the list contained no ModelDeckModelsCl at
            // all.
            return true;
        }

        /// <summary>
        /// Applies a drop that DropProductCanExecute accepted. A ProductDefaults adds one product
        /// stream at the end of the method. A model list is sorted and each model is routed by deck
        /// type. A model either replaces an existing deck, adds a deck to an existing stream, or
        /// creates a new product stream.
        /// </summary>
        private void DropProductExecute(DropCommandParameterNew parameter)
        {
            if (!IsEditable)
            {
                return;
            }
            if (parameter == null)
            {
                return;
            }
            var product = parameter.Data as ProductDefaults;
            if (product == null)
            {
                var modelList = parameter.Data as IList<object>;
                if (modelList == null || modelList.Count == 0)
                {
                    return;
                }
                var dec = parameter.TargetObject as DeckEditorViewModel;
                if (dec == null)
                {
                    return;
                }

                // Models are processed in ascending numeric DeckTypesId order, so the order in
                // which deck types are added follows the enum values, not the drop order.
                modelList = modelList.OrderBy(x => (((ModelDeckModelsCl)x)).DeckTypesId).ToList();
                foreach (var data in modelList)
                {
                    if (data is ModelDeckModelsCl)
                    {
                        var model = (ModelDeckModelsCl)data;
                        if (model == null)
                        {
                            return;
                        }

                        CaseProductStreamCl caseStream = null;
                        // Expense models are applied to every stream of the target editor, not
                        // just one. Each stream either has its deck of the same type replaced, or
                        // receives a new deck when the translator allows it.
                        if (model.DeckTypesId == (int)DeckTypesEnum.Deck_Expense ||
                            model.DeckTypesId == (int)DeckTypesEnum.Deck_Expense)
                        {
                            //Expnse Prod
                            for (int i = 0; i < dec.CaseProductStreamList.Count; i++)
                            {
                                CaseProductStreamCl stream = dec.CaseProductStreamList[i];
                                //copy menu item values to model
                                var item = stream.AddDeckMenuItems.FirstOrDefault(x => x.Value == model.DeckTypesId && x.IsEnabled);
                                if (item != null)
                                {
                                    model.DeckTypeLabel = item.Description;
                                    model.Sequence = item.Sequence;
                                }
                                //if already exists replace it
                                if (stream.ProdStreamDeckList.Any(x => x.CorpDeckTypesId == model.DeckTypesId))
                                {
                                    var exDeck = stream.ProdStreamDeckList.FirstOrDefault(x => x.CorpDeckTypesId == model.DeckTypesId);
                                    if (exDeck != null)
                                    {
                                        // ReplaceDeck returns the deck to work with, and a null
                                        // result skips the value conversion and the expansion.
                                        exDeck = ReplaceDeck(model, exDeck);
                                        if (exDeck != null)
                                        {
                                            ConvertModelValues(exDeck.ModelDeck, model);
                                            
                                            if (caseStream != null)
                                            {
                                                ExpandItem(new[] { caseStream.ProductLabel });
                                                ExpandItem(caseStream);
                                            }
                                            ExpandItem(exDeck);
                                        }
                                    }
                                }
                                else
                                {
                                    if (_modelTranslator.CanCreateDeckFromModel(model, stream))
                                    {
                                        // A newly added deck changes which deck types remain
                                        // available, so the menu is refreshed before the values
                                        // are converted.
                                        var addDeck = AddDeck(stream, model);
                                        if (addDeck != null)
                                        {
                                            SetAddDeckMenuItemsEnabled(stream);
                                            ConvertModelValues(addDeck.ModelDeck, model);
                                            ExpandItem(addDeck);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Price and percent differential models go only to an existing stream
                            // for their product; with no such stream the model is skipped. An
                            // existing deck is matched on type alone, ignoring sequence, and is
                            // replaced, or a new deck is added.
                            if (model.DeckTypesId == (int)DeckTypesEnum.Deck_Price ||
                                model.DeckTypesId == (int)DeckTypesEnum.Deck_Percent_Differential)
                            {
                                if (!dec.CaseProductStreamList.Any(x => x.CorpProductId == model.CorpProductId))
                                {
                                    continue;
                                }
                                caseStream = dec.CaseProductStreamList.FirstOrDefault(x => x.CorpProductId == model.CorpProductId);
                                if (caseStream == null)
                                {
                                    continue;
                                }
                                var item = caseStream.AddDeckMenuItems.FirstOrDefault(x => x.Value == model.DeckTypesId && x.IsEnabled);
                                if (item != null)
                                {
                                    model.DeckTypeLabel = item.Description;
                                    model.Sequence = item.Sequence;
                                }

                                //if already exists replace it, considering only the deck type
                                if (caseStream.ProdStreamDeckList.Any(x => x.CorpDeckTypesId == model.DeckTypesId))
                                {
                                    var refreshDeck = caseStream.ProdStreamDeckList.FirstOrDefault(x => x.CorpDeckTypesId == model.DeckTypesId);
                                    if (refreshDeck == null)
                                    {
                                        continue;
                                    }
                                    refreshDeck = ReplaceDeck(model, refreshDeck);
                                    if (refreshDeck == null)
                                    {
                                        continue;
                                    }
                                    ConvertModelValues(refreshDeck.ModelDeck, model);
                                    ExpandItem(refreshDeck);
                                    // The continue skips the shared replace-or-add step at the end
                                    // of the loop, which this branch has already done itself.
                                    continue;
                                }
                                else
                                {
                                    if (!_modelTranslator.CanCreateDeckFromModel(model, caseStream))
                                    {
                                        continue;
                                    }
                                    var exDeck = AddDeck(caseStream, model);
                                    if (exDeck == null)
                                    {
                                        continue;
                                    }
                                    SetAddDeckMenuItemsEnabled(caseStream);
                                    ConvertModelValues(exDeck.ModelDeck, model);
                                    ExpandItem(exDeck);
                                    continue;
                                }
                            }
                            else
                            {
                                // For other types, an existing stream for the product is reused
                                // and the model takes its menu item's label and sequence. Without
                                // such a stream, a new product stream is created.
                                if (dec.CaseProductStreamList.Any(x => x.CorpProductId == model.CorpProductId))
                                {

                                    caseStream = dec.CaseProductStreamList.FirstOrDefault(x => x.CorpProductId == model.CorpProductId);
                                    if (caseStream == null)
                                    {
                                        continue;
                                    }
                                    var item = caseStream.AddDeckMenuItems.FirstOrDefault(x => x.Value == model.DeckTypesId && x.IsEnabled);
                                    if (item != null)
                                    {
                                        model.DeckTypeLabel = item.Description;
                                        model.Sequence = item.Sequence;
                                    }
                                }
                                //scrap probably always new product
                                else if (model.DeckTypesId == (int) DeckTypesEnum.Deck_Shrinkage_Percent)
                                {
                                    // A shrinkage percent model with no stream for its product
                                    // creates one. If that stream has an energy factor deck, the
                                    // deck is switched to the Energy unit type.
                                    caseStream = AddProduct(model);
                                    SetAddDeckMenuItemsEnabled(caseStream);


                                    var currentProduct = ProductList.FirstOrDefault(prod => prod.CorpProductId == caseStream.CorpProductId);
                                    InitializeChangeUnitTypeMenu(caseStream, currentProduct);
                                    var energyDeck = caseStream.ProdStreamDeckList.FirstOrDefault(prod => prod.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Energy_Factor);
                                    if (energyDeck != null)
                                    {
                                        foreach (var item in energyDeck.ChangeUnitTypeItems)
                                        {
                                            // The menu item's parameter is a stream and label
                                            // tuple. The item whose label has UnitType Energy
                                            // becomes the selection, and the last such item wins.
                                            if (((Tuple<CaseProductStreamCl, enrgryFactorLabels>)item.CommandParameter).Item2.UnitType == DeckModelUnitTypeEnum.Energy)
                                            {
                                                energyDeck.SelectedChangeUnitTypeItem = item;
                                            }
                                        }
                                        ChangeUnitTypeExecute(energyDeck);
                                        AddRemoveEnergyFactorDeck(energyDeck, caseStream);
                                    }
                                }
                                else
                                {
                                    // addExEx is true for expense, static variable and energy
                                    // factor models and is passed to AddProduct with the model.
                                    var addExEx = false;
                                    //Add these to all products
                                    if (model.DeckTypesId == (int)DeckTypesEnum.Deck_Expense ||
                                        model.DeckTypesId == (int)DeckTypesEnum.Deck_StaticVariable ||
                                        model.DeckTypesId == (int)DeckTypesEnum.Deck_Energy_Factor ||
                                        model.DeckTypesId == (int)DeckTypesEnum.Deck_Expense)
                                    {
                                        addExEx = true;
                                    }
                                    //create new product/stream
                                    caseStream = AddProduct(model, addExEx);
                                    SetAddDeckMenuItemsEnabled(caseStream);
                                }
                            }

                            // Shared step for the non-price paths: replace the deck that matches
                            // both type and sequence, or add a new one.
                            if (caseStream != null)
                            {
                                //copy menu item values to model
                                var item = caseStream.AddDeckMenuItems.FirstOrDefault(x => x.Value == model.DeckTypesId && x.IsEnabled);
                                if (item != null)
                                {
                                    model.DeckTypeLabel = item.Description;
                                    model.Sequence = item.Sequence;
                                }
                                // A sequence of zero or below returns from the whole method, so
                                // models later in the sorted list are not handled.
                                if (model.Sequence <= 0)
                                {
                                    return;
                                }
                                ProdStreamDeckCl exDeck1 = null;
                                if (caseStream.ProdStreamDeckList.Any(x => x.CorpDeckTypesId == model.DeckTypesId && x.Sequence == model.Sequence))
                                {
                                    //replace deck if exists
                                    exDeck1 = caseStream.ProdStreamDeckList.FirstOrDefault(x => x.CorpDeckTypesId == model.DeckTypesId && x.Sequence == model.Sequence);
                                    if (exDeck1 != null)
                                    {
                                        exDeck1 = ReplaceDeck(model, exDeck1);
                                        if (exDeck1 == null)
                                        {
                                            continue;
                                        }
                                        ConvertModelValues(exDeck1.ModelDeck, model);
                                        ExpandItem(exDeck1);
                                    }
                                }
                                else
                                {
                                    if (!_modelTranslator.CanCreateDeckFromModel(model, caseStream))
                                    {
                                        continue;
                                    }
                                    // For shrinkage percent, the stream's energy factor deck must
                                    // exist. The unit-type change and energy factor update run
                                    // first, then the shrinkage deck is looked up by type and
                                    // replaced, not added. Any missing deck skips the model.
                                    if (model.DeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Percent)
                                    {
                                        var energyDeck = caseStream.ProdStreamDeckList.FirstOrDefault(prod => prod.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Energy_Factor);
                                        if (energyDeck == null)
                                        {
                                            continue;
                                        }
                                        ChangeUnitTypeExecute(energyDeck);
                                        AddRemoveEnergyFactorDeck(energyDeck, caseStream);
                                        exDeck1 = caseStream.ProdStreamDeckList.FirstOrDefault(x => x.CorpDeckTypesId == model.DeckTypesId);
                                        if (exDeck1 == null)
                                        {
                                            continue;
                                        }

                                        exDeck1 = ReplaceDeck(model, exDeck1);
                                        if (exDeck1 == null)
                                        {
                                            continue;
                                        }
                                        ConvertModelValues(exDeck1.ModelDeck, model);
                                        ExpandItem(energyDeck);
                                        ExpandItem(exDeck1);
                                        continue;
                                    }
                                    else
                                    {
                                        // Types other than shrinkage percent get a fresh deck, and
                                        // the add menu is refreshed because the type is now taken.
                                        exDeck1 = AddDeck(caseStream, model);
                                        if (exDeck1 == null)
                                        {
                                            continue;
                                        }
                                        SetAddDeckMenuItemsEnabled(caseStream);
                                        ConvertModelValues(exDeck1.ModelDeck, model);
                                        ExpandItem(exDeck1);
                                    }
                                }

                                // The product label and stream rows are expanded only when a deck
                                // was actually replaced or added for this model.
                                if (exDeck1 != null)
                                {
                                    ExpandItem(new[] { caseStream.ProductLabel });
                                    ExpandItem(caseStream);
                                }
                            }
                        }
                    }
                }
                return;
            }
            // ProductDefaults path: a new stream is created and expanded with all of its decks.
            var newStream = AddProduct(product);
            ExpandItem(new[] { newStream.ProductLabel });
            ExpandItem(newStream);
            foreach (var deck in newStream.ProdStreamDeckList)
            {
                ExpandItem(deck);
                // ItemToEdit is overwritten on each deck with segments, so the editor focuses the
                // adjusted value of the last segment of the last such deck.
                if (deck.ModelDeckSegmentList.Any())
                    ItemToEdit = new KeyValuePair<object, string>(deck.ModelDeckSegmentList.Last(), DeckAdjustedValue);
            }

        }

        /// <summary>
        /// Replaces the deck the single model was dropped on. Data with zero items or more than one
        /// item is ignored. Dropping the model the deck already uses does nothing.
        /// </summary>
        private void DropModelOnDeckExecute(DropCommandParameterNew parameter)
        {
            //has already been validated in can execute
            if (parameter.Data == null || parameter.TargetObject == null)
            {
                return;
            }
            var modelList = parameter.Data as IList<object>;
            if (modelList == null || modelList.Count == 0 || modelList.Count > 1)
            {
                return;
            }
            //for now there is only single data of model only
            ModelDeckModelsCl model = modelList[0] as ModelDeckModelsCl;
            if (model == null)
            {
                return;
            }
            ProdStreamDeckCl dec = parameter.TargetObject as ProdStreamDeckCl;
            if (dec == null)
            {
                return;
            }

            if (dec.ModelDeckId == model.ModelDeckId)
            {
                return;
            }
            var retDeck = ReplaceDeck(model, dec);
            if (retDeck == null)
            {
                return;
            }

            ConvertModelValues(retDeck.ModelDeck, model);
            // After the replacement, the energy factor decks are updated and the parent stream's
            // resolved price is recomputed. A deck no longer found in any stream stops before the
            // price update.
            AddRemoveEnergyFactorDeck(retDeck);
            var parentStream = CaseProductStreamList.FirstOrDefault(stream => stream.ProdStreamDeckList.Contains(retDeck));
            if (parentStream == null)
            {
                return;
            }
            UpdateResolvedPrice(parentStream);
            // For expense models, the major phase cap flags are cleared on both Options and
            // SourceOptions. This runs after ConvertModelValues has already copied the model's
            // values into the deck.
            if (model.DeckTypesId == (int) DeckTypesEnum.Deck_Expense || model.DeckTypesId == (int) DeckTypesEnum.Deck_Expense ||
                model.DeckTypesId == (int) DeckTypesEnum.Deck_Expense)
            {
                model.Options.EnableMajorPhaseCap = false;
                model.Options.MajorPhaseCap = false;
                model.SourceOptions.EnableMajorPhaseCap = false;
                model.SourceOptions.MajorPhaseCap = false;
            }
        }

        /// <summary>
        /// Accepts only exactly one ModelDeckModelsCl dropped on a ProdStreamDeckCl. The deck must
        /// belong to a stream in this editor, and that stream must not already use the model. The
        /// final answer comes from _modelTranslator.CanReplaceDeckModel.
        /// </summary>
        private bool DropModelOnDeckCanExecute(DropCommandParameterNew parameter)
        {
            if (parameter.Data == null || parameter.TargetObject == null)
            {
                return false;
            }
            var modelList = parameter.Data as IList<object>;
            if (modelList == null || modelList.Count == 0 || modelList.Count > 1)
            {
                return false;
            }

            //for now there is only single data of model only
            var model = modelList[0] as ModelDeckModelsCl;
            if (model == null)
            {
                return false;
            }
            var targetDeck = parameter.TargetObject as ProdStreamDeckCl;
            if (targetDeck == null)
            {
                return false;
            }

            // The parent is searched only in this editor's streams, so a deck from another editor
            // is rejected here.
            var parentStream = CaseProductStreamList.FirstOrDefault(stream => stream.ProdStreamDeckList.Contains(targetDeck));
            if (parentStream == null)
            {
                return false;
            }
            if (parentStream.ProdStreamDeckList.Any(x => x.ModelDeckId == model.ModelDeckId))
            {
                return false;
            }
            // check if dec type already exists in prod/gas stream
            return _modelTranslator.CanReplaceDeckModel(model, targetDeck, parentStream);
        }
    }
}
