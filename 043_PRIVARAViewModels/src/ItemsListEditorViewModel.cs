/*
 * Backs an editable list of CustomListItem entries, with commands to add a numbered item, delete
 * one item or the selected set, and apply the edit. Each item has a 1-based Order matching its
 * position. Deletions renumber the rest, and each item's ReorderRequestAction calls ReorderItems,
 * which moves that item to the slot its Order names. MinItemCount limits how few items deletion
 * may leave, and CanAddItem caps the list at 256. Apply can reject duplicate Display captions with
 * a warning; otherwise it passes Items to FinishEditing and closes the dialog bound to this view
 * model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels
{
    public class ItemsListEditorViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// useDisplayCaptionOnly only decides whether ValueVisibility is Collapsed or Visible.
        /// </summary>
        public ItemsListEditorViewModel(bool useDisplayCaptionOnly = false)
        {
            AddItemCommand = new DelegateCommand(AddItem, CanAddItem);
            DeleteItemCommand = new DelegateCommand<CustomListItem>(DeleteItem, CanDeleteItem);
            DeleteItemsCommand = new DelegateCommand(DeleteItems, CanDeleteItems);
            ApplyCommand = new DelegateCommand(Apply);

            Items = new ObservableCollection<CustomListItem>();

            ValueVisibility = useDisplayCaptionOnly ? Visibility.Collapsed : Visibility.Visible;
        }


        #region Commands

        public DelegateCommand AddItemCommand { get; set; }
        public DelegateCommand<CustomListItem> DeleteItemCommand { get; set; }
        public DelegateCommand DeleteItemsCommand { get; set; }
        public DelegateCommand ApplyCommand { get; set; }

        #endregion Commands


        /// <summary>
        /// Deletion is refused when it would leave fewer than this many items; the default of 0
        /// lets the list be emptied.
        /// </summary>
        public int MinItemCount { get; set; }
        public string NewItemCaption { get; set; }
        /// <summary>
        /// Starts as a no-op so Apply can call it without a null check; callers replace it to
        /// receive the edited collection.
        /// </summary>
        public Action<ObservableCollection<CustomListItem>> FinishEditing = a => { };
        /// <summary>
        /// Invoked, if set, after the parameterless AddItem appends an item.
        /// </summary>
        public Action EditAction { get; set; }
        public bool DisallowDuplicateNames { get; set; }

        public ObservableCollection<CustomListItem> Items
        {
            get { return GetValue(() => Items); }
            private set { SetValue(() => Items, value); }
        }

        /// <summary>
        /// Setting the selection re-queries DeleteItemsCommand, because CanDeleteItems depends on
        /// how many items are selected.
        /// </summary>
        public List<CustomListItem> SelectedItems
        {
            get { return GetValue(() => SelectedItems); }
            set
            {
                SetValue(() => SelectedItems, value);
                DeleteItemsCommand.RaiseCanExecuteChanged();
            }
        }

        public Visibility ValueVisibility
        {
            get { return GetValue(() => ValueVisibility); }
            private set { SetValue(() => ValueVisibility, value); }
        }


        /// <summary>
        /// Order is Count + 1 before the add, so the new item is numbered after the last one; with
        /// 3 items it gets Order 4.
        /// </summary>
        public virtual void AddItem(string displayText, string valueText, object data = null)
        {
            CustomListItem newItem = new CustomListItem
            {
                Display = displayText,
                Value = valueText,
                Data = data,
                Order = Items.Count + 1,
                ReorderRequestAction = ReorderItems
            };
            Items.Add(newItem);

            AddItemCommand.RaiseCanExecuteChanged();
            DeleteItemCommand.RaiseCanExecuteChanged();
        }


        /// <summary>
        /// Allowed only while Items.Count exceeds MinItemCount. With MinItemCount 2, three items
        /// permit one delete and two items permit none. Membership of selection in Items is not
        /// checked.
        /// </summary>
        protected virtual bool CanDeleteSelection(CustomListItem selection)
        {
            bool canDelete = selection != null
                && Items.Any()
                && Items.Count > MinItemCount;

            return canDelete;
        }

        /// <summary>
        /// The whole selection must fit in the surplus above MinItemCount: with 5 items and
        /// MinItemCount 2, up to 3 selected items may go.
        /// </summary>
        protected virtual bool CanDeleteSelection(List<CustomListItem> selection)
        {
            bool canDelete = selection != null
                && selection.Any()
                && selection.Count <= (Items.Count - MinItemCount);

            return canDelete;
        }


        private bool CanDeleteItem(CustomListItem itemToDelete) { return CanDeleteSelection(itemToDelete); }
        private void DeleteItem(CustomListItem itemToDelete)
        {
            if (!CanDeleteItem(itemToDelete))
                return;

            Items.Remove(itemToDelete);

            AddItemCommand.RaiseCanExecuteChanged();
            DeleteItemCommand.RaiseCanExecuteChanged();

            // Renumber from 1 to close the gap left by removal. Every Order assigned equals the
            // item's position, so ReorderItems returns early for it.
            int order = 1;
            foreach (var item in Items)
            {
                item.Order = order++;
            }
        }

        private bool CanDeleteItems() { return CanDeleteSelection(SelectedItems); }
        private void DeleteItems()
        {
            if (!CanDeleteItems())
                return;

            foreach (var item in SelectedItems)
            {
                Items.Remove(item);
            }

            AddItemCommand.RaiseCanExecuteChanged();
            DeleteItemCommand.RaiseCanExecuteChanged();

            int order = 1;
            foreach (var item in Items)
            {
                item.Order = order++;
            }
        }

        /// <summary>
        /// Adding stays enabled until the list holds 256 items.
        /// </summary>
        private bool CanAddItem() { return Items.Count < 256; }
        private void AddItem()
        {
            // The fallback caption is stored back into NewItemCaption, so later adds reuse it.
            if (String.IsNullOrEmpty(NewItemCaption))
                NewItemCaption = "Item";

            // Both texts use the next position: with 2 items this yields "Item 3" and "3". After a
            // deletion the number can match an existing item's caption.
            string displayText = $"{NewItemCaption} {Items.Count + 1}";
            string valueText = $"{Items.Count + 1}";

            AddItem(displayText, valueText);

            if (EditAction != null)
                EditAction();
        }
        /// <summary>
        /// Set while ReorderItems renumbers and moves items, so any nested call made meanwhile
        /// returns at once.
        /// </summary>
        private bool _reordering = false;
        private void ReorderItems(CustomListItem itemToReorder)
        {
            if (_reordering)
                return;

            // index is the item's current 1-based position, or 0 when it is not in Items. Nothing
            // happens then, or when Order already equals the position.
            var index = Items.IndexOf(itemToReorder) + 1;
            if (index <= 0 || itemToReorder.Order == index)
                return;

            _reordering = true;

            // Clamp the requested Order into 1..Count; 9 in a 5-item list becomes 5.
            if (itemToReorder.Order <= 0)
                itemToReorder.Order = 1;

            if (itemToReorder.Order > Items.Count)
                itemToReorder.Order = Items.Count;

            // Number the other items consecutively in their current sequence, skipping the slot
            // the moved item claimed. For A, B, C, D with C asking for 1, this gives C=1, A=2,
            // B=3, D=4.
            index = 1;

            foreach (var item in Items)
            {
                if (item != itemToReorder)
                {
                    if (index == itemToReorder.Order)
                        ++index;

                    item.Order = index++;
                }
            }
            // Move items within the same collection until position i holds the i-th item by Order.
            // IndexOf is re-read each step because every Move shifts later items.
            List<CustomListItem> orderedItems = Items.OrderBy(i => i.Order).ToList();

            index = 0;
            while (index < orderedItems.Count)
            {
                if (orderedItems[index] != Items[index])
                {
                    Items.Move(Items.IndexOf(orderedItems[index]), index);
                }

                ++index;
            }

            _reordering = false;
        }

        private void Apply()
        {
            #region Check for Duplicates

            // The first item whose Display exactly equals another item's Display (case-sensitive)
            // stops Apply, so FinishEditing is not called and the dialog stays open.
            if (DisallowDuplicateNames)
            {
                foreach (var item in Items)
                {
                    // check for duplicate names
                    if (Items.Any(i => i != item && i.Display == item.Display))
                    {
                        // show message
                        PRIVARA.ViewModels.Classes.DialogService.Instance.ShowMessage(
                            $"'{item.Display}' is a duplicate name. Please rename one or more items",
                            "Duplicate Name Found",
                            false,
                            null, null, PrivaraMessageBoxModes.Warning);

                        return;
                    }
                }
            }

            #endregion Check for Duplicates

            // Passes the live Items collection itself, then closes the dialog once FinishEditing
            // returns.
            FinishEditing(Items);

            DialogService.Instance.CloseDialogByViewModel(this);
        }
    }
}
