/*
 * Converts a deck's cap and segment values and resolves its unit when a deck model is applied, and
 * keeps the tree of product groups, streams and decks expanded or collapsed through the shared
 * ExpandedItems collection. It also builds the add-stream menus for each product and inserts new
 * streams and decks into the case. Expansion requests are queued on the application dispatcher,
 * but collapsing runs at once, so a collapse can run before an earlier queued expand.
 * ConvertModelValues ends by calling UpdateModelUnits, and UpdateModelUnit calls it only after
 * units were resolved and still differ from the model editor's copy. Deck insertion flows through
 * AddDeckToProductStream, which renumbers sequences, reports model changes unless Loading is
 * raised, and recomputes the stream's resolved price.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.Resources;
using PRIVARA.ViewModels.DeckEditor;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.ModelEditor;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// View model for the flexible stream editor
    /// </summary>
    public partial class DeckEditorViewModel : PhdBaseCl<DeckEditorViewModel>, IDataGridEditorViewModel, IBasicDataGridEditorViewModel
    {
        #region Private Methods

        #region Deck Helpers


        /// <summary>
        /// Converts the model values based off the target deck.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        /// <param name="model">The source model.</param>
        ///<exception cref="ArgumentNullException"><paramref name="targetModel" /> is <see langword="null" />. <paramref name="model" /> is <see langword="null" />.</exception>
        private void ConvertModelValues(ModelDeckCl targetModel, ModelDeckModelsCl model)
        {
            // Both arguments are checked before any lookup, so a null argument leaves the target
            // untouched.
            if (targetModel == null)
            {
                throw new ArgumentNullException("targetModel");
            }

            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // Only these six deck types hold values that depend on currency and units. Every other
            // deck type just copies the cap value and then goes on to unit resolution.
            if ((targetModel.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Price) || (targetModel.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Expense)
                || (targetModel.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Add) || (targetModel.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Add_Differential)
                || (targetModel.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Energy_Factor) || (targetModel.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Add_Escalation))
            {
                // Handle Currency.
                double currencyFactor;
                // The factor is stored on the target before the result is checked, and a failed
                // lookup is only logged, so the conversion still goes ahead with whatever factor
                // came back.
                var currResult = CaseEco.Instance.GetCurrencyConversionFactor(model.CurrencyId, out currencyFactor);

                targetModel.CurrencyFactor = currencyFactor;

                if (!currResult)
                {
                    // The entry records the engine's last error together with this method's name
                    // and the current source line. It does not stop the method.
                    LogCl.Instance.LogMsg(LogSubsysEnum.DataLayer, LogLevelEnum.Error, 0, 0, "DeckEditorViewModel.ConvertModelValues", new StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
                }

                // Something went wrong and we don't wanna mess up the existing case data, so we set to the multiplicative identity.
                if (Math.Abs(currencyFactor + 1) < double.Epsilon)
                    currencyFactor = 1;

                // Handle Units.
                double unitFactor = 1;

                //Setting default units.
                if (model.UnitId != 0 && targetModel.CorpProductId != 0)
                {
                    // If either unit id or product id is zero, no lookup runs, unitFactor stays 1
                    // and values are scaled by currency alone. Energy factor decks look up the
                    // factor against a fixed product id, not the target's own product.
                    if (targetModel.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Energy_Factor)
                    {
                        currResult = CaseEco.Instance.GetUnitConversionFactor(10007, model.UnitId, out unitFactor);
                    }
                    else
                    {
                        currResult = CaseEco.Instance.GetUnitConversionFactor(targetModel.CorpProductId, model.UnitId, out unitFactor);
                    }
                }

                // The unit factor is stored even when it kept its default of 1.
                targetModel.UnitFactor = unitFactor;

                if (!currResult)
                {
                    LogCl.Instance.LogMsg(LogSubsysEnum.DataLayer, LogLevelEnum.Error, 0, 0, "DeckEditorViewModel.ConvertModelValues", new StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
                }

                // Set the cap price according to the currency and unit factor.
                targetModel.CapValue = (currencyFactor * model.CapValue) / unitFactor;

                // Update price based on the factors
                foreach (var segment in targetModel.ModelDeckSegmentList)
                {
                    // Cap and segment values are multiplied by the currency factor and divided by
                    // the unit factor. For example, a factor of 1.25 and a unit factor of 2 turn
                    // 10 into 6.25. Percent segments are ratios and are left as they are.
                    if (!segment.IsPercent && targetModel.CorpDeckTypeId != (int)DeckTypesEnum.Deck_Add_Escalation)
                    {
                        // The segment's loading counter is raised only for the duration of the
                        // rewrite and must be lowered again right after it, keeping the increments
                        // and decrements balanced.
                        segment.IncLoading();
                        segment.SegmentValue = (currencyFactor * segment.SegmentValue) / unitFactor;
                        segment.DecLoading();
                    }
                }
            }
            else
            {
                // Decks that are not monetary keep the source cap value unchanged, and no currency
                // or unit factor is stored on them.
                targetModel.CapValue = model.CapValue;
            }

            // Units are resolved in both branches after the values are handled, so the target ends
            // up on a unit taken from its product's options.
            UpdateModelUnits(targetModel, model);
        }

        /// <summary>
        /// Sets the target model to the correct units
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        /// <param name="model">The source model.</param>
        private static void UpdateModelUnits(ModelDeckCl targetModel, ModelDeckModelsCl model)
        {
            // The source model may already know its unit type. If not, the type is inferred below
            // from the option whose unit id matches the model's unit.
            DeckModelUnitTypeEnum? unitType = model.GetUnitType();

            // The options are the base units allowed for the target's product under the current
            // case's convention. Without a list, nothing on the target changes.
            List<enrgryFactorLabels> options = GasEnergyPriceCl.DeckProductBaseUnits(CurrentCaseCl.Instance.CorpConventionId, targetModel.CorpProductId);

            if (options == null)
            {
                return;
            }

            if (!unitType.HasValue)
            {
                unitType = options.Any(u => u.unitId == model.UnitId)
                               ? options.First(u => u.unitId == model.UnitId).UnitType
                               : null;
            }

            // If no type could be found, the target keeps its own unit when that unit is among the
            // options, and otherwise takes the first one. For example, with options A and B, a
            // target unit of B stays B and a target unit of C becomes A.
            if (!unitType.HasValue && (options.Count > 0))
            {
                var newUnit = options.Any(u => u.unitId == targetModel.UnitId)
                   ? options.First(u => u.unitId == targetModel.UnitId)
                   : options[0];
                targetModel.UnitId = newUnit.unitId;
                targetModel.UnitText = newUnit.label;
                return;
            }

            // Once the type is known, only options of that type are considered, and the source
            // model's unit is preferred over the first of them. If no option has that type, the
            // target's unit is left unchanged.
            var optionsLimited = options.Where(u => u.UnitType == unitType.Value).Select(x => x).ToList();
            if (optionsLimited.Any())
            {
                enrgryFactorLabels newUnit = optionsLimited.Any(u => u.unitId == model.UnitId)
                                                ? optionsLimited.First(u => u.unitId == model.UnitId)
                                                : optionsLimited[0];
                targetModel.UnitId = newUnit.unitId;
                targetModel.UnitText = newUnit.label;
            }
        }

        /// <summary>
        /// Finds the model editor model that belongs to the target model's deck.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        /// <param name="corpDeckTypesId">The corp deck types id.</param>
        /// <returns>The matching model, or null if none was found.</returns>
        private static ModelDeckModelsCl GetModelEditorModel(ModelDeckCl targetModel, int corpDeckTypesId)
        {
            // The search walks every model the model editor holds, down through deck types,
            // products and models. It returns the first model whose ModelDeckId equals the
            // target's and skips whole deck types whose id differs.
            foreach (ModelViewModel modelViewModel in ModelEditorViewModel.Instance.Models)
            {
                foreach (ModelDeckTypeCl deckType in modelViewModel.DeckTypes)
                {
                    if (deckType.CorpDeckTypesId != corpDeckTypesId)
                    {
                        continue;
                    }

                    foreach (ModelProductViewModel productViewModel in deckType.Products)
                    {
                        foreach (ModelDeckModelsCl model in productViewModel.Models)
                        {
                            if (model.ModelDeckId == targetModel.ModelDeckId)
                            {
                                return model;
                            }
                        }
                    }
                }
            }

            // Null means the model editor holds no matching model. Callers treat that as nothing
            // to update.
            return null;
        }

        /// <summary>
        /// Gets the default corp model data product data
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        /// <param name="corpDeckTypesId">The corp deck types id.</param>
        /// <param name="deckEditor">The deck editor.</param>
        private static void UpdateModelUnit(ModelDeckCl targetModel, int corpDeckTypesId, DeckEditorViewModel deckEditor)
        {
            // The model editor's copy of the deck model serves as the reference for units and
            // currency.
            var data = GetModelEditorModel(targetModel, corpDeckTypesId);
            if (data != null)
            {
                // Update the target model units and break out if we did not change the units or currency
                UpdateModelUnits(targetModel, data);
            }
            else
            {
                return;
            }

            // Units were just resolved, so this compares the resolved unit and the currency with
            // the source. When both match, the stored segment values are already in the right
            // terms. Otherwise the instance method ConvertModelValues is reached through the
            // passed editor, because this method is static.
            if ((targetModel.UnitId == data.UnitId) && (targetModel.CurrencyId == data.CurrencyId)) return;

            // Correct the segment prices because they are only good if the units and currencies are the same.
            deckEditor.ConvertModelValues(targetModel, data);
        }

        /// <summary>
        /// Gets the default corp model data product data
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        /// <param name="corpDeckTypesId">The corp deck types id.</param>
        /// <returns>DeckModelUnitTypeEnum.</returns>
        private static DeckModelUnitTypeEnum? GetModelUnitType(ModelDeckCl targetModel, int corpDeckTypesId)
        {
            // Null is returned both when no model matches and when the matched model has no unit
            // type, so callers cannot tell the two cases apart.
            ModelDeckModelsCl data = GetModelEditorModel(targetModel, corpDeckTypesId);
            if (data == null)
            {
                return null;
            }

            return data.GetUnitType();
        }

        #endregion

        /// <summary>
        /// Replaces the whole selection with one item. The collection is created on first use and
        /// reused afterwards, so bindings keep the same instance.
        /// </summary>
        private void SelectItem(object item)
        {
            if (SelectedItems == null)
            {
                SelectedItems = new System.Collections.ObjectModel.ObservableCollection<object> { item };
            }
            else
            {
                SelectedItems.Clear();
                SelectedItems.Add(item);
            }
        }

        /// <summary>
        /// The work is queued at Background priority on the application dispatcher, so it runs
        /// after pending higher-priority work and the caller returns before the group is added.
        /// </summary>
        private void ExpandItem(IList<string> groupPath)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                (DispatcherOperationCallback)delegate (object arg)
                {
                    // The path is checked inside the queued callback, so a null or empty path is
                    // simply ignored when the callback runs.
                    if (groupPath == null || groupPath.Count == 0)
                    {
                        return null;
                    }

                    // A temporary group item is built only to get its Key from the path. Every
                    // call creates a new instance, so duplicates are found by Key rather than by
                    // reference.
                    var groupViewModel = new GroupDataItemViewModel { Path = groupPath };
                    if (ExpandedItems.Where(item => item is GroupDataItemViewModel)
                        .Cast<GroupDataItemViewModel>()
                        .Any(item => item.Key == groupViewModel.Key))
                    {
                        return null;
                    }

                    ExpandedItems.Add(groupViewModel);

                    // DispatcherOperationCallback must return an object, and nothing reads this
                    // value.
                    return null;
                },
            null);
        }

        /// <summary>
        /// Uses the same queued pattern as the group overload. The stream's IsExpanded flag is set
        /// even if the stream is already listed, and Contains keeps it from being added twice.
        /// </summary>
        private void ExpandItem(CaseProductStreamCl stream)
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                (DispatcherOperationCallback)delegate (object arg)
                {
                    if (stream != null)
                    {
                        stream.IsExpanded = true;
                    }

                    if (stream == null || ExpandedItems.Contains(stream))
                    {
                        return null;
                    }

                    ExpandedItems.Add(stream);

                    return null;
                },
            null);
        }

        /// <summary>
        /// Follows the stream overload step for step for a single deck. It sets IsExpanded and adds
        /// the deck only if ExpandedItems does not already contain it.
        /// </summary>
        private void ExpandItem(ProdStreamDeckCl deck)
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                (DispatcherOperationCallback)delegate (object arg)
                {
                    if (deck != null)
                    {
                        deck.IsExpanded = true;
                    }

                    if (deck == null || ExpandedItems.Contains(deck))
                    {
                        return null;
                    }

                    ExpandedItems.Add(deck);

                    return null;
                },
            null);
        }

        /// <summary>
        /// Unlike expanding, collapsing runs at once. It removes every expanded stream whose label
        /// starts with the group key, together with its decks, and then removes the group entry
        /// itself.
        /// </summary>
        private void CollapseItem(IList<string> groupPath)
        {
            if (groupPath == null || groupPath.Count == 0)
            {
                return;
            }

            // The stored group entry is looked up by Key, because the caller passes a path rather
            // than the stored instance.
            var groupViewModel = new GroupDataItemViewModel { Path = groupPath };
            var item = ExpandedItems.Where(i => i is GroupDataItemViewModel)
                        .Cast<GroupDataItemViewModel>()
                        .FirstOrDefault(i => i.Key == groupViewModel.Key);
            if (item == null)
            {
                return;
            }

            // Streams are matched with a case-insensitive prefix test in the current culture. For
            // example, the key "Oil" matches "Oil" and "OIL Sales" but not "Gas". Labels shorter
            // than the key are rejected first so that Substring cannot run past the end.
            foreach (var stream in CaseProductStreamList.Where(s => {
                if (s.ProductLabel.Length < groupViewModel.Key.Length)
                {
                    return false;
                }
                // Only check initial characters
                return string.Equals(s.ProductLabel.Substring(0, groupViewModel.Key.Length), groupViewModel.Key, StringComparison.CurrentCultureIgnoreCase);
            }))
            {
                // Streams that are not expanded are ignored by the stream overload.
                CollapseItem(stream);
            }

            ExpandedItems.Remove(item);
        }

        /// <summary>
        /// A stream's decks are removed before the stream itself. A stream missing from
        /// ExpandedItems returns early, and any of its decks still listed stay listed.
        /// </summary>
        private void CollapseItem(CaseProductStreamCl stream)
        {
            if (stream == null || !ExpandedItems.Contains(stream))
            {
                return;
            }

            // collapse decks first
            foreach (ProdStreamDeckCl deck in stream.ProdStreamDeckList)
            {
                CollapseItem(deck);
            }

            ExpandedItems.Remove(stream);
        }

        private void CollapseItem(ProdStreamDeckCl deck)
        {
            if (deck == null || !ExpandedItems.Contains(deck))
            {
                return;
            }

            ExpandedItems.Remove(deck);
        }

        /// <summary>
        /// Builds a new expansion set and assigns it in one step. It uses the defaults when no case
        /// had been loaded or the case changed, and otherwise carries over the previous expansion
        /// by matching ids.
        /// </summary>
        private void SetExpansionState(ICollection<object> existingItems)
        {
            var expandedItems = new ObservableCollection<object>();
            int currentCaseId = CurrentCaseCl.Instance.CaseId;
            // _loadedCaseId still holds the marker for no case when nothing was loaded before, so
            // default expansion applies.
            if (_loadedCaseId == DefaultNoCurrentCaseId)
            {
                expandedItems = GetDefaultExpandedItems(CaseProductStreamList);
            }
            else if (currentCaseId == _loadedCaseId)
            {
                // For the same case with nothing previously expanded, the method returns without
                // assigning anything, and ExpandedItems stays as it was.
                if (existingItems == null || existingItems.Count == 0)
                {
                    return;
                }
                foreach (object existingItem in existingItems)
                {
                    // The existing items are stored in _expandedItems of the old instance so we need to get the corrosponding object out of our new one to add to the new expanded items.
                    object matchingItem = GetMatchingExpansionItem(existingItem);
                    // Items with no counterpart in the current lists, such as a deck that no
                    // longer exists, are dropped.
                    if (matchingItem != null)
                    {
                        expandedItems.Add(matchingItem);
                    }
                }
            }
            else
            {
                // A different case gets defaults, since the ids of the earlier expansion belong to
                // another case.
                expandedItems = GetDefaultExpandedItems(CaseProductStreamList);
            }

            ExpandedItems = expandedItems;
        }

        /// <summary>
        /// Each tuple addresses a deck by stream id in Item1 and by the deck's Sequence within that
        /// stream in Item2. For every address that resolves, both the stream and the deck are
        /// queued for expansion, and addresses that do not resolve are skipped.
        /// </summary>
        private void ProcessReplacedDecksForExpansion(IEnumerable<Tuple<int, int>> replacedDecks)
        {
            if (replacedDecks == null) { return; }
            foreach (var address in replacedDecks)
            {
                var parentStream = CaseProductStreamList.FirstOrDefault(s => s.CaseProductStreamId == address.Item1);
                if (parentStream == null) { continue; }
                var tgt = parentStream.ProdStreamDeckList.FirstOrDefault(d => d.Sequence == address.Item2);
                if (tgt == null) { continue; }
                ExpandItem(parentStream);
                ExpandItem(tgt);
            }
        }

        /// <summary>
        /// Opens one group per distinct product label, then each stream that has at least one deck
        /// along with all of its decks. For example, two Oil streams, one with two decks and one
        /// with none, give the Oil group, the first stream and its two decks.
        /// </summary>
        private ObservableCollection<object> GetDefaultExpandedItems(ObservableCollection<CaseProductStreamCl> products)
        {
            var expandedItems = new ObservableCollection<object>();
            foreach (string label in products.Select(product => product.ProductLabel).Distinct())
            {
                var groupViewModel = new GroupDataItemViewModel { Path = new List<string> { label } };
                expandedItems.Add(groupViewModel);
            }
            foreach (CaseProductStreamCl product in products)
            {
                if (product.ProdStreamDeckList.Count == 0)
                {
                    continue;
                }

                expandedItems.Add(product);
                foreach (ProdStreamDeckCl deck in product.ProdStreamDeckList)
                {
                    expandedItems.Add(deck);
                }
            }
            return expandedItems;
        }

        /// <summary>
        /// Gets the matching expansion item for the item supplied.
        /// </summary>
        /// <param name="item">The item in the current instance of the program.</param>
        /// <returns>A corrosponding item that is not the item we supplied, but the value is the same.</returns>
        private object GetMatchingExpansionItem(object item)
        {
            // Group items are identified by their path, so the old instance is returned as it is.
            if (item is GroupDataItemViewModel groupItem)
            {
                return item as GroupDataItemViewModel;
            }

            if (item is CaseProductStreamCl streamItem)
            {
                // Streams are matched by CaseProductStreamId, so the returned object is the
                // instance from the current list.
                CaseProductStreamCl stream = CaseProductStreamList.FirstOrDefault(s => s.CaseProductStreamId == streamItem.CaseProductStreamId);
                if (stream != null)
                {
                    return stream;
                }
            }

            if (item is ProdStreamDeckCl deckItem)
            {
                // Decks are matched by ProdStreamDeckId across every stream, and the first match
                // found is returned.
                foreach (CaseProductStreamCl stream in CaseProductStreamList)
                {
                    ProdStreamDeckCl deck = stream.ProdStreamDeckList.FirstOrDefault(d => d.ProdStreamDeckId == deckItem.ProdStreamDeckId);
                    if (deck != null)
                    {
                        return deck;
                    }
                }
            }
            // Null covers unknown item types and ids that are no longer present.
            return null;
        }

        /// <summary>
        /// Loads the product menu items.
        /// </summary>
        private void LoadProductMenuItems(bool forceReloadStreams)
        {
            // Builds one add-stream menu per distinct product found among the case's streams,
            // keyed by the stream's product label. The corporate work list is reloaded first only
            // when that is requested.
            CorpStreamViewModel corpStreamViewModel = CorpStreamViewModel.Instance;
            if (forceReloadStreams)
            {
                corpStreamViewModel.Load();
            }

            var productMenu = new Dictionary<string, AddStreamViewModel>();
            // Anonymous objects compare by value, so Distinct visits each pair of label and
            // product id once.
            foreach (var product in CaseProductStreamList.Select(stream => new { stream.ProductLabel, stream.CorpProductId }).Distinct())
            {
                // The stream label is compared with each product label after conversion to its
                // database form, and products with no match get no menu.
                string label = product.ProductLabel;
                // Product labels are converted to their database form before they are compared with the
                // stream labels.
                ProductDefaults productDefaults = ProductList.Where(p => ProductsFunc.ProductDatabaseLabel(p.ProductLabel).Equals(label)).FirstOrDefault();
                if (productDefaults != null)
                {
                    // Each menu entry carries a command bound to AddStreamExecute and
                    // CanAddStream, with the label and stream id as its parameter, and the entries
                    // are sorted by description.
                    var menuItems = new ObservableCollection<MenuItemViewModel>(
                        corpStreamViewModel.WorkList.Where(
                                wl =>
                                {
                                    // Entries of another stream category are always excluded.
                                    // Within the category, each rule below allows certain stream
                                    // ids, and an entry whose DoNotDelete is 0 passes any rule.
                                    if (wl.StreamCategoryId != (int)StreamType)
                                    {
                                        return false;
                                    }
                                    // The two Exp rules are checked before the product-type rules,
                                    // so in the Exp editor this product id wins over its product
                                    // type.
                                    if (StreamType == StreamTypeEnum.Exp && product.CorpProductId == 10004)
                                    {
                                        return wl.StreamId == 7 || wl.DoNotDelete == 0;
                                    }
                                    if (StreamType == StreamTypeEnum.Exp && productDefaults.ProductType == Product_TypesEnum.Cash)
                                    {
                                        return wl.StreamId == 6 || wl.DoNotDelete == 0;
                                    }
                                    if (productDefaults.ProductType == Product_TypesEnum.Gas || productDefaults.ProductType == Product_TypesEnum.Non_Gas)
                                    {
                                        return (wl.StreamId >= 1 && wl.StreamId <= 5) || wl.StreamId == 8 || wl.StreamId == 9 || wl.DoNotDelete == 0;
                                    }
                                    if (productDefaults.ProductType == Product_TypesEnum.Scalar)
                                    {
                                        return wl.StreamId == 2 || wl.StreamId == 3 || wl.StreamId == 5 || wl.StreamId == 7 || wl.StreamId == 8 || wl.StreamId == 9 || wl.DoNotDelete == 0;
                                    }
                                    // Product types not covered by a rule fall through, and every
                                    // entry of the category is offered.
                                    return true;
                                })
                                .Select(
                                    wl =>
                                    new MenuItemViewModel
                                    {
                                        Description = wl.Label,
                                        Command =
                                            new DelegateCommand<Tuple<string, int>>(
                                                AddStreamExecute,
                                                CanAddStream),
                                        CommandParameter =
                                            new Tuple<string, int>(
                                            product.ProductLabel,
                                            wl.StreamId),
                                        IsEnabled = true
                                    }).OrderBy(menuItem => menuItem.Description)
                        );
                    var menu = new AddStreamViewModel { MenuItems = menuItems, };
                    productMenu.Add(label, menu);
                }
            }

            // The whole dictionary is replaced in one assignment rather than changed entry by
            // entry.
            ProductMenuItems = productMenu;
        }

        /// <summary>
        /// Updates the product menu items.
        /// </summary>
        /// <param name="product">The product.</param>
        private void AddProductMenuItems(ProductDefaults product)
        {
            // Rebuilds the menu for a single product and changes the dictionary in place. Any
            // existing entry is removed first so that Dictionary.Add does not throw on a duplicate
            // key.
            if (ProductMenuItems.ContainsKey(product.ProductLabel))
            {
                ProductMenuItems.Remove(product.ProductLabel);
            }
            ObservableCollection<MenuItemViewModel> menuItems =
                new ObservableCollection<MenuItemViewModel>(
                    CorpStreamViewModel.Instance.WorkList.Where(
                        wl =>
                        {
                            // The filter matches LoadProductMenuItems but uses the given product's
                            // own id and type directly.
                            if (wl.StreamCategoryId == (int)StreamType)
                            {
                                // Check for special product types when creating a new product group
                                if (StreamType == StreamTypeEnum.Exp && product.CorpProductId == 10004)
                                {
                                    return (wl.StreamId == 7 || wl.DoNotDelete == 0);
                                }
                                if (StreamType == StreamTypeEnum.Exp && product.ProductType == Product_TypesEnum.Cash)
                                {
                                    return (wl.StreamId == 6 || wl.DoNotDelete == 0);
                                }
                                else if (product.ProductType == Product_TypesEnum.Gas ||
                                    product.ProductType == Product_TypesEnum.Non_Gas)
                                {
                                    return (wl.StreamId >= 1 && wl.StreamId <= 5) || wl.StreamId == 8 || wl.StreamId == 9 || wl.DoNotDelete == 0;
                                }
                                if (product.ProductType == Product_TypesEnum.Scalar)
                                {
                                    return wl.StreamId == 2 || wl.StreamId == 3 || wl.StreamId == 5 || wl.StreamId == 7 || wl.StreamId == 8 || wl.StreamId == 9 || wl.DoNotDelete == 0;
                                }
                                return true;
                            }
                            // Entries of another stream category are excluded.
                            return false;
                        }
                    ).Select(
                        wl =>
                        new MenuItemViewModel
                        {
                            Description = wl.Label,
                            Command = new DelegateCommand<Tuple<string, int>>(AddStreamExecute, CanAddStream),
                            CommandParameter = new Tuple<string, int>(product.ProductLabel, wl.StreamId),
                            IsEnabled = true
                        }
                    ).OrderBy(menuItem => menuItem.Description)
                );
            var menu = new AddStreamViewModel { MenuItems = menuItems, };
            ProductMenuItems.Add(product.ProductLabel, menu);
        }

        /// <summary>
        /// A product is enabled only while no stream carries exactly its label, using a
        /// case-sensitive comparison. With no streams, every product is enabled.
        /// </summary>
        private void UpdateProductListEnabled()
        {
            foreach (var product in _productList)
            {
                product.IsEnabled = CaseProductStreamList.All(stream => stream.ProductLabel != product.ProductLabel);
            }
        }

        /// <summary>
        /// Inserts the new stream.
        /// </summary>
        /// <param name="stream">The new stream.</param>
        /// <param name="streamType">The stream type.</param>
        /// <returns>A new stream.</returns>
        private CaseProductStreamCl InsertNewStream(CaseProductStreamCl stream, int streamType = 2)
        {
            // The given stream supplies only the case, product and label. A null stream returns
            // null and changes nothing.
            CaseProductStreamCl productStream = stream;
            if (productStream == null)
            {
                return null;
            }
            // Id 0 with Insert status marks the stream as a new record.
            CaseProductStreamCl newStream = new CaseProductStreamCl(streamType)
            {
                CaseId = productStream.CaseId,
                CorpProductId = productStream.CorpProductId,
                ProductLabel = productStream.ProductLabel,
                Dirty = RecordStatus.Insert,
                CaseProductStreamId = 0,
            };

            // The qualifier comes from the current user's setting for the editor's stream type.
            // Any other type leaves it unset.
            switch (StreamType)
            {
                case StreamTypeEnum.Rev:
                    newStream.CorpQualifierId = CurrentUserClass.Instance.PricesQualiferId;
                    break;
                case StreamTypeEnum.Shr:
                    newStream.CorpQualifierId = CurrentUserClass.Instance.ShrinkageQualifierId;
                    break;
                case StreamTypeEnum.Exp:
                    newStream.CorpQualifierId = CurrentUserClass.Instance.ExpensesQualiferId;
                    break;
            }
            var product = new ProductDefaults();
            // The defaults come from the editor's StreamType, not from the streamType argument.
            product.GetDefaults(StreamType);
            // The first default deck outside the three excluded categories is taken, and First
            // throws if none is left. An index of -1 lets the deck type decide its position.
            ProdStreamDeckCl newDeck = AddDeck(newStream, product.DefaultDecks.First(x => x.StreamCategoryId != 15 && x.StreamCategoryId != 14 && x.StreamCategoryId != 8), -1);
            // Expansion is queued on the dispatcher, so it takes effect after the stream is added
            // to the lists below.
            ExpandItem(newDeck);
            newStream.AddDeckMenuItems = CreateAddDeckMenuItems(newStream, product);
            SetAddDeckMenuItemsEnabled(newStream);
            // The stream goes into both the editor's list and the current case's list, so both
            // hold it before Initialize runs.
            CaseProductStreamList.Add(newStream);
            CurrentCaseClass.CurrentCaseClassInstance.CaseProductStreamList.Add(newStream);
            newStream.Initialize();
            InitializeChangeUnitTypeMenu(newStream, product);
            // The resolved price is computed last, once the stream has its first deck, its menus
            // and its initialization.
            UpdateResolvedPrice(newStream);
            return newStream;
        }

        /// <summary>
        /// Adds a deck to the specified stream
        /// </summary>
        /// <param name="productStream">The product stream.</param>
        /// <param name="deckType">Type of the deck.</param>
        /// <param name="index">The index.</param>
        /// <returns>ProdStreamDeckCl.</returns>
        private ProdStreamDeckCl AddDeck(CaseProductStreamCl productStream, DeckSetStruc deckType, int index = -1)
        {
            // Loading is raised only around creation and lowered before insertion, so
            // AddDeckToProductStream can still report the change unless the caller holds Loading
            // itself.
            IncLoading();
            ProdStreamDeckCl deck = CreateNewDeck(productStream, deckType);
            DecLoading();
            AddDeckToProductStream(productStream, deck, index);
            return deck;
        }


        /// <summary>
        /// Adds the deck to the stream
        /// </summary>
        /// <param name="productStream">The product stream.</param>
        /// <param name="model">The model with the default segment values</param>
        /// <returns>The newly added deck</returns>
        private ProdStreamDeckCl AddDeck(CaseProductStreamCl productStream, ModelDeckModelsCl model)
        {
            // Unlike the other overload, this one does not raise Loading, so the insertion below
            // reports the change.
            ProdStreamDeckCl deck = _modelTranslator.GenerateDeckFromModel(productStream, model);
            if (deck == null)
            {
                //already exists
                return null;
            }
            // These callbacks route later price and date changes on the deck's model back to this
            // view model.
            deck.ModelDeck.UpdatePriceCallback = UpdateResolvedPrice;
            deck.ModelDeck.UpdateResolvedDateCallback = UpdateResolvedDate;
            deck.SourceOptions = GenerateDeckOptions(deck);
            AddDeckToProductStream(productStream, deck, -1);
            return deck;
        }

        private void AddDeckToProductStream(CaseProductStreamCl productStream, ProdStreamDeckCl deck, int index = -1)
        {
            // The deck is written through both the CaseProductStreamCl and the
            // CaseProductStreamStruc view of the same stream, at the same position, so each
            // ProdStreamDeckList they resolve to receives it.
            CaseProductStreamStruc parentStream = productStream;
            // An index of -1 or one past the end hands placement to the deck type. For example,
            // with 3 decks an index of 5 falls back to type-based placement, while an index of 1
            // puts the deck second.
            if (index == -1 || index >= productStream.ProdStreamDeckList.Count)
            {
                int proposedIndex = ResolveIndexFromDeckType(productStream, deck);
                // -1 from the resolver means the deck is appended at the end.
                if (proposedIndex == -1)
                {
                    productStream.ProdStreamDeckList.Add(deck);
                    parentStream.ProdStreamDeckList.Add(deck);
                }
                else
                {
                    productStream.ProdStreamDeckList.Insert(proposedIndex, deck);
                    parentStream.ProdStreamDeckList.Insert(proposedIndex, deck);
                    // Price decks placed by the resolver report their model change right away with
                    // the model's own Dirty status.
                    if (deck.ModelDeck.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Price)
                    {
                        DeckEditorHelper.ReportModelChange(deck.ModelDeck, deck.ModelDeck.Dirty);
                    }
                }
            }
            else
            {
                productStream.ProdStreamDeckList.Insert(index, deck);
                parentStream.ProdStreamDeckList.Insert(index, deck);
            }

            // Sequences are renumbered after every insertion so that Sequence follows list order.
            // ProcessReplacedDecksForExpansion finds decks by this value.
            UpdateDeckSequences(productStream.ProdStreamDeckList);
            // Price decks rebuild the unit-type menu for the stream's product. Other decks report
            // their change as Clean, and only while Loading is zero.
            if (deck.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Price)
            {
                ProductDefaults product = ProductList.FirstOrDefault(prod => prod.CorpProductId == productStream.CorpProductId);
                InitializeChangeUnitTypeMenu(productStream, product);
            }
            else if (!(Loading > 0))
            {
                if (deck.ModelDeck.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Energy_Factor)
                {
                    // Energy factor decks report only if they are published or their first
                    // segment's adjusted value is not at or below zero. With no segment, the
                    // comparison is null and the deck reports. For example, an unpublished deck
                    // with 0 does not report, while one with 1.5 does.
                    if (deck.ModelDeck.IsPublished || !(deck.ModelDeck.ModelDeckSegmentList.FirstOrDefault()?.AdjustedValue <= 0))
                    {
                        DeckEditorHelper.ReportModelChange(deck.ModelDeck, RecordStatus.Clean);
                    }
                }
                else
                {
                    DeckEditorHelper.ReportModelChange(deck.ModelDeck, RecordStatus.Clean);
                }
            }
            // The resolved price is recomputed after every insertion, whichever path placed the
            // deck.
            UpdateResolvedPrice(productStream);
        }
        #endregion
    }
}
