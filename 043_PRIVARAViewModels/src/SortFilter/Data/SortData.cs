/*
 * Backs the sort dialog by reading, saving, copying and deleting sort orders through
 * C_ListSortOrder, and by editing one sort's tree of top-level sort fields and their subtotals in
 * memory. Load must run first: it creates the data objects and caches the sortable column groups.
 * The id/label cache is filled separately, by LoadLabels, GetItemOptions or any save through
 * SaveSort. Label checks and SaveItem read that cache. The tree-editing methods change the models
 * held by the editor and attribute view models. SaveItem later persists the editor's model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.ViewModels.SortFilter.Contracts;
using PRIVARA.ViewModels.SortFilter.Editing;
using PRIVARA.ViewModels.SortFilter.Shared;

namespace PRIVARA.ViewModels.SortFilter.Data
{
    public class SortData : ISortFilterData
    {
        /// <summary>
        /// Builds the field-group view models returned by GetFieldGroups.
        /// </summary>
        readonly SortFilterUtilities _utilities;

        /// <summary>
        /// Reads and writes sort orders; it is created by Load, so every method that touches it
        /// needs Load to have run.
        /// </summary>
        C_ListSortOrder _sortData;
        C_ListColumnGroups _fieldData;

        /// <summary>
        /// Cached id/label pairs of the saved sorts, replaced as a whole by LoadSortLabels; label
        /// checks and SaveItem read this list, not the database.
        /// </summary>
        IList<KeyValuePair<int, string>> _sortLabels;
        /// <summary>
        /// Sortable column groups fetched in Load; GetFieldGroups and CreateAttributeFromSubTotal
        /// read them.
        /// </summary>
        IList<C_ListColumnGroupsStruc> _queryableFields;

        public SortData()
        {
            _utilities = new SortFilterUtilities();
        }

        /// <summary>
        /// Creates fresh data objects and re-reads the sortable columns, but leaves _sortLabels as
        /// it was.
        /// </summary>
        public void Load()
        {
            _sortData = new C_ListSortOrder();
            _fieldData = new C_ListColumnGroups();

            _queryableFields = _fieldData.GetSortGroups();
        }

        /// <summary>
        /// Saves the editor's model with Modify and swaps its cache entry in place, so the cache
        /// keeps its order without a reload. Returns the saved id, or -1 when the editor is not a
        /// SortEditorViewModel, has no model or label, has an id not in the cache, or the save
        /// throws.
        /// </summary>
        public int SaveItem(ISortFilterEditor editor)
        {
            var viewModel = editor as SortEditorViewModel;
            if (viewModel == null ||
                viewModel.Model == null ||
                string.IsNullOrEmpty(viewModel.Label))
            {
                return -1;
            }

            try
            {
                // When no pair has the editor's id, FirstOrDefault yields the default pair (0,
                // null), and IndexOf then returns -1 unless such a pair is cached.
                var sort = _sortLabels.FirstOrDefault(pair => pair.Key == editor.Id);
                var index = _sortLabels.IndexOf(sort);
                if (index == -1)
                {
                    // could not find
                    return -1;
                }

                // save to database
                var model = viewModel.Model;
                _sortData.Save(model, SortFilterOperation.Modify);

                // Inserting at index pushes the old pair to index+1, and Remove drops the first
                // pair equal to the old one. Example: cache [(3,"A"),(7,"B")], saving id 7 as "C"
                // gives [(3,"A"),(7,"C"),(7,"B")], then [(3,"A"),(7,"C")]. With an unchanged label
                // both pairs are equal, and the result is the same.
                _sortLabels.Insert(index, new KeyValuePair<int, string>(model.C_ListSortOrderId, model.Label));
                _sortLabels.Remove(sort);

                return model.C_ListSortOrderId;
            }
            catch (Exception e)
            {
                // Any exception from the lookup or save is logged with its details, and the caller
                // gets -1 instead.
                LogCl.Instance.Show($"Unable to save Sort. {Environment.NewLine}{e.ExceptionInfo(true)}");
                return -1;
            }
        }

        /// <summary>
        /// Creates a new empty sort owned by the current user under a free "New Sort" label, saves
        /// it as a new record and returns its list entry.
        /// </summary>
        public SavedItemViewModel AddNewItem()
        {
            var sort = new SortOrderStruc
            {
                Label = GetUniqueLabel("New Sort"),
                GroupLabel = PRIVARA.Resources.Properties.UIResources.SortDialogDefaultGroupLabel,
                UserId = CurrentUserClass.Instance.CurrentUserId,
                ProtectionLevel = ProtectionLevels.All,
                Description = string.Empty,
                Status = RecordStatus.Insert
            };

            if (sort.sortFields != null && sort.sortFields.Count > 0)
            {
                sort.sortFields[0].C_ListColumnsId = 0;
            }

            // SaveSort saves with Add and reloads the label cache, so a later GetUniqueLabel call
            // sees this label.
            SaveSort(sort);
            return CreateSavedItem(sort);
        }

        /// <summary>
        /// Returns null when the id is not found; otherwise saves a copy as a new record and
        /// returns its entry.
        /// </summary>
        public SavedItemViewModel CopyItem(int id, string newLabel = "")
        {
            var sort = _sortData.getSortOrder(id);
            if (sort == null)
            {
                return null;
            }

            var copy = CopySort(sort, newLabel);
            // CopySort does not set Status, so Insert is set here before the Add save.
            copy.Status = RecordStatus.Insert;

            SaveSort(copy);
            return CreateSavedItem(copy);
        }

        /// <summary>
        /// Does nothing for an unknown id; otherwise deletes through SaveSort, whose reload also
        /// drops the label from the cache.
        /// </summary>
        public void DeleteItem(int id)
        {
            var sort = _sortData.getSortOrder(id);
            if (sort == null)
            {
                return;
            }

            SaveSort(sort, SortFilterOperation.Delete);
        }

        /// <summary>
        /// The selected id is stored on CurrentUser.SortId, so any other reader of that property
        /// sees it.
        /// </summary>
        public void SetCurrentItemId(int id)
        {
            CurrentUser.SortId = id;
        }

        public int GetCurrentItemId()
        {
            return CurrentUser.SortId;
        }

        /// <summary>
        /// Reloads the cache, then lists the sort with id 1 first and the rest by label. Example:
        /// cache [(4,"Zeta"),(1,"Base"),(2,"Alpha")] gives [(1,"Base"),(2,"Alpha"),(4,"Zeta")].
        /// </summary>
        public IList<KeyValuePair<int, string>> GetItemOptions()
        {
            LoadSortLabels();
            var options = new List<KeyValuePair<int, string>>();

            // If no sort has id 1, the default pair (0, null) is still added as the first option.
            var withoutGroups = _sortLabels.FirstOrDefault(pair => pair.Key == 1);
            options.Add(new KeyValuePair<int, string>(withoutGroups.Key, withoutGroups.Value));

            var remaining = _sortLabels.Where(pair => pair.Key != 1)
                .Select(pair => new KeyValuePair<int, string>(pair.Key, pair.Value)).OrderBy(pair => pair.Value);
            options.AddRange(remaining);

            return options;
        }

        /// <summary>
        /// Reads the sorts from the database, not the cache, and makes one group per distinct
        /// GroupLabel in label order, each with its sorts ordered by label. Example: group labels
        /// B, A, B give group A with one item, then group B with two.
        /// </summary>
        public IList<SavedGroupViewModel> GetSavedItems()
        {
            var viewModels = new List<SavedGroupViewModel>();
            var sorts = _sortData.getSortOrders();

            var uniqueGroups = sorts.Select(filter => filter.GroupLabel).Distinct().OrderBy(label => label);
            foreach (var groupLabel in uniqueGroups)
            {
                var group = new SavedGroupViewModel { Label = groupLabel };

                var filtersInGroup = sorts.Where(sort => sort.GroupLabel == groupLabel).Select(CreateSavedItem);
                group.SavedItems = new ObservableCollection<SavedItemViewModel>(filtersInGroup.OrderBy(item => item.Label).ToList());

                viewModels.Add(group);
            }

            return viewModels;
        }

        /// <summary>
        /// Returns null for an unknown id; the editor wraps the stored model, so the tree edits
        /// below change that model.
        /// </summary>
        public ISortFilterEditor GetEditor(int id, SortFilterDataProvider data, AvailableFieldsViewModel fields)
        {
            var sort = _sortData.getSortOrder(id);
            if (sort != null)
            {
                return new SortEditorViewModel(sort, data, fields);
            }

            return null;
        }

        /// <summary>
        /// Blank input falls back to "New Sort". Uniqueness is checked against the cached labels
        /// only, so the cache must be loaded and is as current as its last reload.
        /// </summary>
        public string GetUniqueLabel(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                value = "New Sort";
            }

            var labels = _sortLabels.Select(pair => pair.Value).ToList();
            return value.GetUniqueLabel(labels, " {0}", 60);
        }

        /// <summary>
        /// Skips the sort's own id, so keeping a sort's current label passes, and compares ignoring
        /// case under the current culture. Example: cache [(5,"Alpha")] gives true for (5,"ALPHA")
        /// and false for (6,"alpha").
        /// </summary>
        public bool IsLabelUnique(int id, string label)
        {
            return !_sortLabels
                .Where(sortLabel => sortLabel.Key != id)
                .Any(sortLabel => string.Equals(sortLabel.Value, label, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Returns an empty list when Load has not run or found no sortable columns.
        /// </summary>
        public IList<FieldGroupViewModel> GetFieldGroups()
        {
            if (_queryableFields == null || _queryableFields.Count == 0)
            {
                return new List<FieldGroupViewModel>();
            }

            return _utilities.CreateFieldGroups(_queryableFields, ColumnType.Sort);
        }

        /// <summary>
        /// Turns a top-level sort field into a subtotal of another field. It removes the field and
        /// builds a new subtotal record from the field's label and column, linked to the new
        /// parent's sort field id. Subtotals under the moved field are not carried over.
        /// </summary>
        public SortSubTotalViewModel MoveAttributeToSubTotal(SortAttributeViewModel attribute, SortEditorViewModel originalParent, SortAttributeViewModel newParent, int index = -1)
        {
            if (attribute == null)
            {
                throw new ArgumentNullException(nameof(attribute));
            }

            if (originalParent == null)
            {
                throw new ArgumentNullException(nameof(originalParent));
            }

            if (newParent == null)
            {
                throw new ArgumentNullException(nameof(newParent));
            }

            // remove the original parent
            var sort = originalParent.Model;
            var parent = newParent.Model;
            var model = attribute.Model;

            if (sort.sortFields.Contains(model))
            {
                sort.sortFields.Remove(model);
            }

            // The subtotal is linked to the new parent's sort field id, as in
            // AddFieldToSubTotals.
            var subTotal = CreateSubTotalFromAttribute(attribute, newParent.SortFieldId);
            // The range check counts the parent view model's SubTotals, while the insert goes into
            // the model's SubTotalFields; a negative or out-of-range index appends.
            if (index < 0 ||
                index > newParent.SubTotals.Count - 1)
            {
                // put it in this subtotal
                parent.SubTotalFields.Add(subTotal);
            }
            else
            {
                // insert at the specific index
                parent.SubTotalFields.Insert(index, subTotal);
            }

            // Each tree-editing method here marks the models it changed with RecordStatus.Clean.
            sort.Status = RecordStatus.Clean;
            parent.Status = RecordStatus.Clean;
            return new SortSubTotalViewModel(subTotal);
        }

        /// <summary>
        /// Promotes a subtotal to a top-level sort field, or returns null with both lists untouched
        /// when the subtotal's column is not among the loaded sortable columns.
        /// </summary>
        public SortAttributeViewModel MoveSubTotalToAttribute(SortSubTotalViewModel subTotal, SortAttributeViewModel originalParent, SortEditorViewModel newParent, int index = -1)
        {
            if (subTotal == null)
            {
                throw new ArgumentNullException(nameof(subTotal));
            }

            if (originalParent == null)
            {
                throw new ArgumentNullException(nameof(originalParent));
            }

            if (newParent == null)
            {
                throw new ArgumentNullException(nameof(newParent));
            }

            // remove the original parent
            var parent = originalParent.Model;
            var sort = newParent.Model;
            var model = subTotal.Model;

            // add a subtotal at top level in sort editor
            var topLevel = CreateAttributeFromSubTotal(subTotal);
            // Building the new field before removing the subtotal means a failed lookup leaves the
            // tree unchanged.
            if (topLevel == null)
            {
                return null;
            }

            if (parent.SubTotalFields.Contains(model))
            {
                parent.SubTotalFields.Remove(model);
            }
            // A negative or out-of-range index appends to the end of the sort fields.
            if (index < 0 ||
                index > sort.sortFields.Count - 1)
            {
                // put it at the end
                sort.sortFields.Add(topLevel);
            }
            else
            {
                // insert at the specific index
                sort.sortFields.Insert(index, topLevel);
            }

            parent.Status = RecordStatus.Clean;
            sort.Status = RecordStatus.Clean;

            return new SortAttributeViewModel(topLevel);
        }

        /// <summary>
        /// Adds a new top-level field for the column, sorted descending, at index, or at the end
        /// when index is negative or past the last item.
        /// </summary>
        public SortAttributeViewModel AddFieldToAttributes(FieldViewModel field, SortEditorViewModel parent, int index = -1)
        {
            if (field == null)
            {
                throw new ArgumentNullException(nameof(field));
            }

            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            // add the field to tree
            var sort = parent.Model;

            // create a new attribute
            var attribute = CreateAttributeFromField(field);
            if (index < 0 ||
                index > sort.sortFields.Count - 1)
            {
                // put it in this sort
                sort.sortFields.Add(attribute);
            }
            else
            {
                // insert at the specific index
                sort.sortFields.Insert(index, attribute);
            }

            sort.Status = RecordStatus.Clean;

            return new SortAttributeViewModel(attribute);
        }

        /// <summary>
        /// The new subtotal is linked to the attribute's C_ListSortFieldsId; a negative index or
        /// one equal to Count appends.
        /// </summary>
        public SortSubTotalViewModel AddFieldToSubTotals(FieldViewModel field, SortAttributeViewModel parent, int index = -1)
        {
            if (field == null)
            {
                throw new ArgumentNullException(nameof(field));
            }

            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            // add the field to tree
            var attribute = parent.Model;

            // create a new subtotal for the selected attribute
            var subTotal = CreateSubTotalFromField(field, attribute.C_ListSortFieldsId);
            if (index < 0 ||
                index >= attribute.SubTotalFields.Count)
            {
                attribute.SubTotalFields.Add(subTotal);
            }
            else
            {
                attribute.SubTotalFields.Insert(index, subTotal);
            }

            attribute.Status = RecordStatus.Clean;

            return new SortSubTotalViewModel(subTotal);
        }

        /// <summary>
        /// Passing -1 makes ReorderAttribute append the field.
        /// </summary>
        public void MoveAttributeToEnd(SortAttributeViewModel attribute, SortEditorViewModel parent)
        {
            ReorderAttribute(attribute, parent, -1);
        }

        /// <summary>
        /// toIndex is a drop position in the list as it was before the move; nothing happens when
        /// the field is not in this sort.
        /// </summary>
        public void ReorderAttribute(SortAttributeViewModel attribute, SortEditorViewModel parent, int toIndex)
        {
            if (attribute == null)
            {
                throw new ArgumentNullException(nameof(attribute));
            }

            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            var editor = parent.Model;

            var model = attribute.Model;

            var fromIndex = editor.sortFields.IndexOf(model);
            if (fromIndex < 0 ||
                fromIndex > editor.sortFields.Count - 1)
            {
                return;
            }

            // remove original
            if (editor.sortFields.Contains(model))
            {
                editor.sortFields.Remove(model);
            }

            // add at end
            var insertIndex = fromIndex < toIndex
                ? toIndex - 1
                : toIndex;
            // Removing an earlier item shifts later positions down by one, so a forward move
            // inserts one lower. Example: [A,B,C,D], moving A (0) to 3 leaves [B,C,D] and inserts
            // at 2, giving [B,C,A,D]; moving D (3) to 1 gives [A,D,B,C]. A negative or past-end
            // position appends.
            if (toIndex < 0 || insertIndex > editor.sortFields.Count - 1)
            {
                editor.sortFields.Add(model);
            }
            else
            {
                editor.sortFields.Insert(insertIndex, model);
            }

            editor.Status = RecordStatus.Clean;
            model.Status = RecordStatus.Clean;
        }

        /// <summary>
        /// Moves the same subtotal object, not a copy, within one parent or to another, and relinks
        /// it to newParent.SortFieldId.
        /// </summary>
        public void MoveSubTotalToParentAttribute(SortSubTotalViewModel subTotal, SortAttributeViewModel originalParent, SortAttributeViewModel newParent, int index = -1)
        {
            if (subTotal == null)
            {
                throw new ArgumentNullException(nameof(subTotal));
            }

            if (originalParent == null)
            {
                throw new ArgumentNullException(nameof(originalParent));
            }

            if (newParent == null)
            {
                throw new ArgumentNullException(nameof(newParent));
            }

            var model = subTotal.Model;
            var original = originalParent.Model;
            var parent = newParent.Model;

            // The parents are compared by reference. Within one list, a downward move loses a
            // position on removal. Example: [X,Y,Z], moving X to 2 leaves [Y,Z] and inserts at 1,
            // giving [Y,X,Z].
            if (originalParent == newParent)
            {
                // only changes positions
                if (parent.SubTotalFields.IndexOf(model) < index)
                {
                    index--;
                }
            }

            // remove from original parent and add it ot its new parent
            if (original.SubTotalFields.Contains(model))
            {
                original.SubTotalFields.Remove(model);
            }

            // link it to new parent
            model.C_ListSortFieldsId = newParent.SortFieldId;
            model.Status = RecordStatus.Clean;
            original.Status = RecordStatus.Clean;

            // add it to the new list
            if (index < 0 || index >= parent.SubTotalFields.Count)
            {
                parent.SubTotalFields.Add(model);
            }
            else
            {
                parent.SubTotalFields.Insert(index, model);
            }

            parent.Status = RecordStatus.Clean;
        }

        /// <summary>
        /// Removes the field if present; the sort is marked even when nothing was removed.
        /// </summary>
        public void DeleteAttribute(SortAttributeViewModel attribute, SortEditorViewModel parent)
        {
            if (attribute == null)
            {
                throw new ArgumentNullException(nameof(attribute));
            }

            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            // delete from list
            var model = parent.Model;
            if (model.sortFields.Contains(attribute.Model))
            {
                model.sortFields.Remove(attribute.Model);
            }

            // record has changed
            model.Status = RecordStatus.Clean;
        }

        /// <summary>
        /// Removes the subtotal if present and marks the parent either way.
        /// </summary>
        public void DeleteSubTotal(SortSubTotalViewModel subTotal, SortAttributeViewModel parent)
        {
            if (subTotal == null)
            {
                throw new ArgumentNullException(nameof(subTotal));
            }

            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            // delete it form list
            var model = parent.Model;
            if (model.SubTotalFields.Contains(subTotal.Model))
            {
                model.SubTotalFields.Remove(subTotal.Model);
            }

            // record has changed
            model.Status = RecordStatus.Clean;
        }

        /// <summary>
        /// Add, copy and delete all save through here, with Add as the default, and the cache
        /// reload after each save lets later label checks see the change.
        /// </summary>
        void SaveSort(SortOrderStruc sort, SortFilterOperation operation = SortFilterOperation.Add)
        {
            if (sort == null)
            {
                throw new ArgumentNullException(nameof(sort));
            }

            // save to database
            _sortData.Save(sort, operation);

            // refresh labels 
            LoadSortLabels();
        }

        /// <summary>
        /// Builds an unsaved copy with id 0. An empty newLabel gives the source label with a " Copy
        /// {0}" suffix from the cached labels; any other newLabel is used as given, unchecked. A
        /// PRIVARA protection level becomes Private; other levels are copied as they are.
        /// </summary>
        SortOrderStruc CopySort(SortOrderStruc sort, string newLabel = "")
        {
            if (sort == null)
            {
                throw new ArgumentNullException(nameof(sort));
            }

            var labels = _sortLabels.Select(s => s.Value).ToList();
            var copy = new SortOrderStruc
            {
                // do not copy the id
                C_ListSortOrderId = 0,
                Label = newLabel == "" ? sort.Label.GetUniqueLabel(labels, " Copy {0}", 60) : newLabel,
                GroupLabel = sort.GroupLabel,
                Description = sort.Description,
                UserId = sort.UserId,
                SubTotalThreshold = sort.SubTotalThreshold,
                TotalThreshold = sort.TotalThreshold,
                ProtectionLevel = sort.ProtectionLevel == ProtectionLevels.PRIVARA
                    ? ProtectionLevels.Private : sort.ProtectionLevel,
                NoSubTotals = sort.NoSubTotals,
                sortFields = new phdBaseListCl<SortFieldsStruc>()
            };

            // Each field gets its own new subtotal list, so the copy shares no lists with the
            // source; each subtotal copies its column, subtotal and sort-field ids and its label.
            foreach (var field in sort.sortFields)
            {
                var newField = new SortFieldsStruc
                {
                    // do not copy ids
                    C_ListColumnsId = field.C_ListColumnsId,
                    ColumnLabel = field.ColumnLabel,
                    Place = field.Place,
                    SortDir = field.SortDir,
                    GroupField = field.GroupField,
                    Totals = field.Totals,
                    SubTotalFields = new phdBaseListCl<SubTotalStruc>()
                };

                foreach (var subTotal in field.SubTotalFields)
                {
                    newField.SubTotalFields.Add(new SubTotalStruc
                    {
                        C_ListColumnsId = subTotal.C_ListColumnsId,
                        C_ListSubTotalId = subTotal.C_ListSubTotalId,
                        C_ListSortFieldsId = subTotal.C_ListSortFieldsId,
                        Label = subTotal.Label
                    });
                }

                copy.sortFields.Add(newField);
            }

            return copy;
        }

        /// <summary>
        /// IsReadOnly holds only for a sort flagged DoNotDelete whose label is exactly "No Sort",
        /// compared with case; search options hold just the label.
        /// </summary>
        SavedItemViewModel CreateSavedItem(SortOrderStruc sort)
        {
            if (sort == null)
            {
                throw new ArgumentNullException(nameof(sort));
            }

            return new SavedItemViewModel
            {
                Label = sort.Label,
                GroupLabel = sort.GroupLabel,
                Id = sort.C_ListSortOrderId,
                IsReadOnly = sort.DoNotDelete && sort.Label == "No Sort",
                ProtectionLevel = sort.ProtectionLevel,
                UserId = sort.UserId,
                SearchOptions = new List<string> { sort.Label }
            };
        }

        /// <summary>
        /// Fills the label cache without building the option list.
        /// </summary>
        public void LoadLabels()
        {
            LoadSortLabels();
        }

        /// <summary>
        /// Replaces the cache with a new list built from the database, in the order getSortOrders
        /// returns.
        /// </summary>
        void LoadSortLabels()
        {
            _sortLabels = _sortData.getSortOrders()
                .Select(sort => new KeyValuePair<int, string>(sort.C_ListSortOrderId, sort.Label)).ToList();
        }

        /// <summary>
        /// Builds a new subtotal with C_ListSubTotalId -1 and Insert status from the attribute's
        /// label and column.
        /// </summary>
        SubTotalStruc CreateSubTotalFromAttribute(SortAttributeViewModel field, int parentId)
        {
            if (field == null)
            {
                throw new ArgumentNullException(nameof(field));
            }

            return new SubTotalStruc
            {
                Label = field.Label,
                C_ListSortFieldsId = parentId,
                C_ListSubTotalId = -1,
                C_ListColumnsId = field.ColumnId,
                Status = RecordStatus.Insert
            };
        }

        /// <summary>
        /// Searches every loaded column group for the subtotal's column to take its CanGroup; the
        /// new field is ascending, not grouped and without totals.
        /// </summary>
        SortFieldsStruc CreateAttributeFromSubTotal(SortSubTotalViewModel subTotal)
        {
            if (subTotal == null)
            {
                throw new ArgumentNullException(nameof(subTotal));
            }

            var column = _queryableFields.SelectMany(group => group.ColumnsList).FirstOrDefault(field => field.C_ListColumnsId == subTotal.ColumnId);
            if (column == null)
            {
                return null;
            }

            return new SortFieldsStruc
            {
                C_ListColumnsId = subTotal.ColumnId,
                ColumnLabel = subTotal.Label,
                GroupField = false,
                CanGroup = column.CanGroup,
                Totals = false,
                Place = false,
                SortDir = PhdSortDirEnum.Asc,
                SubTotalFields = new phdBaseListCl<SubTotalStruc>(),
                Status = RecordStatus.Insert
            };
        }

        /// <summary>
        /// New fields from the field list sort descending, unlike those promoted from subtotals,
        /// and take CanGroup from the field.
        /// </summary>
        SortFieldsStruc CreateAttributeFromField(FieldViewModel field)
        {
            if (field == null)
            {
                throw new ArgumentNullException(nameof(field));
            }

            return new SortFieldsStruc
            {
                C_ListColumnsId = field.Id,
                ColumnLabel = field.Label,
                GroupField = false,
                CanGroup = field.CanGroup,
                Totals = false,
                Place = false,
                SortDir = PhdSortDirEnum.Desc,
                SubTotalFields = new phdBaseListCl<SubTotalStruc>(),
                Status = RecordStatus.Insert
            };
        }

        /// <summary>
        /// Same shape as CreateSubTotalFromAttribute, but takes its label and column from a field
        /// in the field list.
        /// </summary>
        SubTotalStruc CreateSubTotalFromField(FieldViewModel field, int sortFieldId)
        {
            if (field == null)
            {
                throw new ArgumentNullException(nameof(field));
            }

            return new SubTotalStruc
            {
                Label = field.Label,
                C_ListSortFieldsId = sortFieldId,
                C_ListSubTotalId = -1,
                C_ListColumnsId = field.Id,
                Status = RecordStatus.Insert
            };
        }
    }
}
