/*
 * Backs a sort/filter dialog for saved list filters by loading filter records and queryable column
 * groups, caching each filter's id and label, and turning each filter's nested groups and fields
 * into flat, indented view-model lists for editing. Load must run first because it creates
 * _filterData and _queryableFields. _filterLabels stays null until LoadLabels, GetItemOptions or a
 * save fills it, and the label, copy and save members read it. The editing methods change the
 * in-memory model lists and mark touched records as Change. Only SaveItem, AddNewItem, CopyItem
 * and DeleteItem write through _filterData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.SortFilter.Contracts;
using PRIVARA.ViewModels.SortFilter.Editing;
using PRIVARA.ViewModels.SortFilter.Shared;

namespace PRIVARA.ViewModels.SortFilter.Data
{
    /// <summary>
    /// The filter data.
    /// </summary>
    public class FilterData : ISortFilterData
    {
        /// <summary>
        /// Builds the field-group view models returned by GetFieldGroups.
        /// </summary>
        private readonly SortFilterUtilities _utilities;
        /// <summary>
        /// Store for filter records; created by Load and used for every read, save and delete.
        /// </summary>
        private C_ListFilter _filterData;
        private C_ListColumnGroups _fieldData;
        /// <summary>
        /// Cached id/label pairs for all filters, rebuilt whole by LoadFilterLabels after each
        /// SaveFilter and in GetItemOptions; SaveItem edits it in place instead of reloading.
        /// </summary>
        private IList<KeyValuePair<int, string>> _filterLabels;
        /// <summary>
        /// Column groups from GetFilterGroups; fields are found in it by C_ListColumnsId, and a
        /// group labelled "ID Codes" sets the extra flag on FilterFieldViewModel.
        /// </summary>
        private IList<C_ListColumnGroupsStruc> _queryableFields;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterData"/> class. 
        /// Initializes a new instance of the filter data object.
        /// </summary>
        public FilterData()
        {
            _utilities = new SortFilterUtilities();
        }

        /// <summary>
        /// Loads the required data for the sort filter dialog
        /// </summary>
        public void Load()
        {
            _filterData = new C_ListFilter();
            _fieldData = new C_ListColumnGroups();

            _queryableFields = _fieldData.GetFilterGroups();
        }

        /// <summary>
        /// Saves the data from the editor into the correct underlying structure
        /// </summary>
        /// <param name="editor"></param>
        /// <returns></returns>
        public int SaveItem(ISortFilterEditor editor)
        {
            // Any editor that is not a FilterEditorViewModel is rejected with -1, the same value
            // returned on a failed save.
            var filterEditor = editor as FilterEditorViewModel;
            if (filterEditor == null)
            {
                return -1;
            }

            try
            {
                // Get the old label
                var oldLabel = _filterLabels.FirstOrDefault(pair => pair.Key == editor.Id);
                var oldIndex = _filterLabels.IndexOf(oldLabel);

                // Save the item
                var model = filterEditor.Model;
                // Saved as a modification of the existing record, not through SaveFilter, so the
                // label cache is patched below rather than reloaded.
                _filterData.Save(model, SortFilterOperation.Modify);

                // Update the lookup for the filter names
                model.FilterId = model.C_ListFilterId;
                // Inserting before removing keeps the position: with [A, old, C] and oldIndex 1
                // the list becomes [A, new, old, C], and Remove takes the first equal pair,
                // leaving [A, new, C]; if the new pair equals the old one, the first copy is
                // removed instead and one copy remains either way.
                _filterLabels.Insert(oldIndex, new KeyValuePair<int, string>(model.FilterId, model.Label));
                _filterLabels.Remove(oldLabel);

                // Return the new Id
                return model.FilterId;
            }
            catch (Exception e)
            {
                // Errors from the save or the cache update are logged and reported only as -1.
                LogCl.Instance.GuiLogError(e, level: LogLevelEnum.Error);
                return -1;
            }
        }

        /// <summary>
        /// Adds a new item to the collection
        /// </summary>
        public SavedItemViewModel AddNewItem()
        {
            // GetUniqueLabel reads _filterLabels, so labels must be loaded before a new item is
            // added; a clash with "New Filter" gets a numbered suffix.
            var item = new FilterStruc
            {
                Label = GetUniqueLabel("New Filter"),
                GroupLabel = UIResources.SortDialogDefaultGroupLabel,
                UserId = CurrentUserClass.Instance.CurrentUserId,
                ProtectionLevel = ProtectionLevels.Private,
                filterGroups = new phdBaseListCl<FilterGroupStruc>(),
                Description = string.Empty,
                Status = RecordStatus.Clean
            };

            // Every new filter starts with the same two base groups that GetAttributes locks.
            foreach (var group in CreateBaseGroups())
            {
                item.filterGroups.Add(group.Model);
            }

            // SaveFilter adds the record, copies its stored id into FilterId and reloads the label
            // cache, so CreateSavedItem below sees the real id.
            SaveFilter(item);

            return CreateSavedItem(item);
        }

        /// <summary>
        /// Copies an item in the collection
        /// </summary>
        public SavedItemViewModel CopyItem(int id, string newLabel = "")
        {
            // A missing id yields null rather than an exception; the copy is built and saved as a
            // new record.
            var item = _filterData.getFilter(id);
            if (item == null)
            {
                return null;
            }

            var copy = CopyFilter(item, newLabel);
            // The copy is marked Clean like a freshly added filter before it is saved with the Add
            // operation.
            copy.Status = RecordStatus.Clean;
            SaveFilter(copy);
            copy.FilterId = copy.C_ListFilterId;
            return CreateSavedItem(copy);
        }

        /// <summary>
        /// Deletes an item
        /// </summary>
        public void DeleteItem(int id)
        {
            // Deleting an unknown id does nothing; a found one is deleted through SaveFilter,
            // which also reloads the label cache.
            var item = _filterData.getFilter(id);
            if (item == null)
            {
                return;
            }

            SaveFilter(item, SortFilterOperation.Delete);
        }

        /// <summary>
        /// Sets the currently selected filter by its Id
        /// </summary>
        public void SetCurrentItemId(int id)
        {
            // The selection lives on CurrentUser, not in this object's fields, so it is read back
            // from there by GetCurrentItemId.
            CurrentUser.FilterId = id;
        }

        /// <summary>
        /// Gets the currently selected filter by its Id
        /// </summary>
        public int GetCurrentItemId()
        {
            return CurrentUser.FilterId;
        }

        /// <summary>
        /// Gets all available ID option items
        /// </summary>
        public IList<KeyValuePair<int, string>> GetItemOptions()
        {
            // The cache is reloaded first so the options match the store even if earlier edits
            // only patched it.
            LoadFilterLabels();
            var items = new List<KeyValuePair<int, string>>();
            // Filter id 1 always comes first; if no filter has id 1, FirstOrDefault gives the
            // default pair (0, null) and that is still added.
            var primaryOption = _filterLabels.FirstOrDefault(pair => pair.Key == 1);
            items.Add(new KeyValuePair<int, string>(primaryOption.Key, primaryOption.Value));

            // The rest are sorted by label, e.g. {1:"No Filter", 5:"Zeta", 3:"Alpha"} gives No
            // Filter, Alpha, Zeta.
            var options = _filterLabels.Where(pair => pair.Key != 1)
                .Select(pair => new KeyValuePair<int, string>(pair.Key, pair.Value))
                .OrderBy(pair => pair.Value);

            items.AddRange(options);

            return items;
        }

        /// <summary>
        /// Gets all saved items for display and search
        /// </summary>
        public IList<SavedGroupViewModel> GetSavedItems()
        {
            var groups = new List<SavedGroupViewModel>();
            // Reads the records straight from the store rather than from the label cache.
            var filters = _filterData.getFilters();

            // One SavedGroupViewModel is made per distinct GroupLabel, with groups in label order.
            var groupLabels = filters.Select(filter => filter.GroupLabel)
                .Distinct()
                .OrderBy(label => label);

            foreach (var groupLabel in groupLabels)
            {
                var group = new SavedGroupViewModel { Label = groupLabel };

                var thisLabel = groupLabel;
                var sortGroup = filters.Where(filter => filter.GroupLabel == thisLabel);
                // Within a group, items are built by CreateSavedItem and sorted by label; ToList
                // materializes them once for the ObservableCollection.
                var orderedGroup = sortGroup.Select(CreateSavedItem)
                    .OrderBy(item => item.Label);

                var items = orderedGroup.ToList();

                group.SavedItems = new System.Collections.ObjectModel.ObservableCollection<SavedItemViewModel>(items);

                groups.Add(group);
            }

            return groups;
        }

        /// <summary>
        /// Gets the filter editor for an item
        /// </summary>
        /// <param name="id">The item Id to retrieve</param>
        /// <returns>The editor for the filter, or null if the filter does not exist</returns>
        public ISortFilterEditor GetEditor(int id, SortFilterDataProvider data, AvailableFieldsViewModel fields)
        {
            // Returns null for an unknown id, as the doc comment states, so callers must check
            // before editing.
            var filter = _filterData.getFilter(id);

            return filter == null ? null : new FilterEditorViewModel(filter, data, fields);
        }

        /// <summary>
        /// Gets all available field groups
        /// </summary>
        public IList<FieldGroupViewModel> GetFieldGroups()
        {
            // Before Load, or when no groups exist, an empty list is returned instead of calling
            // the utilities.
            if (_queryableFields == null
                || _queryableFields.Count == 0)
            {
                return new List<FieldGroupViewModel>();
            }

            return _utilities.CreateFieldGroups(_queryableFields, ColumnType.Filter);
        }

        /// <summary>
        /// Gets a unique label to assign to a record
        /// </summary>
        /// <param name="value">The original label</param>
        /// <returns>The label, and an index uniquely identifying the item if duplicate labels exist</returns>
        public string GetUniqueLabel(string value)
        {
            // Blank or whitespace input falls back to the default "New Filter" label.
            if (string.IsNullOrWhiteSpace(value))
            {
                value = "New Filter";
            }

            var currentLabels = _filterLabels.Select(pair => pair.Value).ToList();
            // The cached labels and the " {0}" suffix format are passed to the string extension,
            // which numbers the label after a space when it clashes.
            return value.GetUniqueLabel(currentLabels, " {0}", 60);
        }

        /// <summary>
        /// Indicates if the label already exists for the item
        /// </summary>
        /// <param name="id">The Id of the filter that will be updated</param>
        /// <param name="label">The label to validate</param>
        /// <returns>True if the item does not exists, or the item Id already has the label, else false</returns>
        public bool IsLabelUnique(int id, string label)
        {
            // The filter's own id is excluded so keeping its current label passes, and the
            // comparison ignores case: for id 4 labelled "Open Cases", (4, "open cases") is true
            // but (7, "OPEN CASES") is false.
            return !_filterLabels.Where(filterLabel => filterLabel.Key != id).Any(sortLabel => string.Equals(sortLabel.Value, label, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Gets the filter attributes for the current item
        /// </summary>
        /// <returns>The attribute collection</returns>
        public IList<FilterAttributeViewModel> GetAttributes(FilterEditorViewModel filter)
        {
            if (filter == null)
            {
                throw new ArgumentNullException(nameof(filter));
            }

            // Builds a flat, display-ordered list: each top-level group followed by its fields and
            // then its subgroups, depth first.
            var model = filter.Model;
            var attributes = new List<FilterAttributeViewModel>();
            var groups = model.filterGroups;
            // A filter without groups gets the two base groups, added both to the returned list
            // and to the model so they are kept.
            if (groups == null
                || groups.Count == 0)
            {
                // All filters contain an empty group and a no filter group
                var newGroups = CreateBaseGroups().ToList();
                attributes.AddRange(newGroups);
                foreach (var newGroup in newGroups)
                {
                    model.filterGroups.Add(newGroup.Model);
                }
            }
            else
            {
                foreach (var group in groups)
                {
                    // Top-level groups are indented with GetIndentation, so LinkLevel 0 and 1 both
                    // show at 0.
                    var groupViewModel = new FilterGroupViewModel(group) { Indentation = GetIndentation(group.LinkLevel) };

                    attributes.Add(groupViewModel);

                    // The flattened column list is rebuilt for each group and passed down the
                    // recursion for field lookups.
                    var columns = _queryableFields.SelectMany(grp => grp.ColumnsList).ToList();
                    attributes.AddRange(GetChildAttributes(group, columns));
                }
            }

            // The first two entries are locked, so the list needs two or more items; a filter
            // whose only content is one childless group would index past the end here.
            attributes[0].IsLocked = true;
            attributes[1].IsLocked = true;

            return attributes;
        }

        /// <summary>
        /// Adds a new field that can be used by the user to define a filter
        /// </summary>
        public FilterFieldViewModel AddNewFieldAttribute(FilterGroupViewModel parentGroup, FieldViewModel field)
        {
            if (parentGroup == null)
            {
                throw new ArgumentNullException(nameof(parentGroup));
            }

            if (field == null)
            {
                throw new ArgumentNullException(nameof(field));
            }

            // The column is found by id across all queryable groups; the break leaves only the
            // inner loop, so if an id appears in several groups the last match wins.
            var parent = parentGroup.Model;
            C_ListColumnGroupsStruc group = null;
            C_ListColumnsStruc source = null;
            foreach (var columnGroup in _queryableFields)
            {
                foreach (var column in columnGroup.ColumnsList)
                {
                    if (column.C_ListColumnsId == field.Id)
                    {
                        group = columnGroup;
                        source = column;
                        break;
                    }
                }
            }

            // An id that is not among the queryable columns adds nothing and returns null.
            if (source == null)
            {
                return null;
            }

            // The new field starts with an empty value and Clean status; only its parent group is
            // marked Change.
            var filterField = new FilterFieldsStruc
            {
                C_ListColumnsId = source.C_ListColumnsId,
                FilterValue = string.Empty,
                Status = RecordStatus.Clean
            };

            // Date and boolean sources store the .NET type names "System.DateTime" and
            // "System.Boolean"; every other source stores its enum description.
            switch (source.SourceId)
            {
                case FilterSourceEnum.DateField:
                    filterField.ColumnType = typeof(DateTime).FullName;
                    break;
                case FilterSourceEnum.Boolean:
                    filterField.ColumnType = typeof(bool).FullName;
                    break;
                default:
                    filterField.ColumnType = source.SourceId.GetDescription();
                    break;
            }

            // The field is appended at the end of the parent group's field list.
            parent.filterFields.Add(filterField);
            parent.Status = RecordStatus.Change;

            // The view model is indented one level deeper than its parent group and flagged when
            // the column belongs to the "ID Codes" group.
            return new FilterFieldViewModel(filterField, source, group?.Label == "ID Codes") { Indentation = parentGroup.Indentation + 1 };
        }

        /// <summary>
        /// Adds a new field to a filter at  a specific index
        /// </summary>
        /// <param name="parentGroup">The parent of the group to add</param>
        /// <param name="field">The field to add</param>
        /// <param name="index">The index where the field will be inserted</param>
        /// <returns>The newly inserted field</returns>
        public FilterFieldViewModel InsertNewFieldAttribute(FilterGroupViewModel parentGroup, FieldViewModel field, int index)
        {
            if (parentGroup == null)
            {
                throw new ArgumentNullException(nameof(parentGroup));
            }

            if (field == null)
            {
                throw new ArgumentNullException(nameof(field));
            }

            // Same lookup and type mapping as AddNewFieldAttribute; only the placement of the
            // field differs.
            var parent = parentGroup.Model;
            C_ListColumnGroupsStruc group = null;
            C_ListColumnsStruc source = null;
            foreach (var columnGroup in _queryableFields)
            {
                foreach (var column in columnGroup.ColumnsList)
                {
                    if (column.C_ListColumnsId == field.Id)
                    {
                        group = columnGroup;
                        source = column;
                        break;
                    }
                }
            }

            if (source == null)
            {
                return null;
            }

            var filterField = new FilterFieldsStruc
            {
                C_ListColumnsId = source.C_ListColumnsId,
                FilterValue = string.Empty,
                Status = RecordStatus.Clean
            };

            switch (source.SourceId)
            {
                case FilterSourceEnum.DateField:
                    filterField.ColumnType = typeof(DateTime).FullName;
                    break;
                case FilterSourceEnum.Boolean:
                    filterField.ColumnType = typeof(bool).FullName;
                    break;
                default:
                    filterField.ColumnType = source.SourceId.GetDescription();
                    break;
            }

            // An out-of-range index appends: with three fields, index 3 or -1 adds at the end,
            // while index 1 inserts before the second field.
            if (index >= parent.filterFields.Count || index < 0)
            {
                parent.filterFields.Add(filterField);
            }
            else
            {
                parent.filterFields.Insert(index, filterField);
            }

            parent.Status = RecordStatus.Change;

            return new FilterFieldViewModel(filterField, source, group?.Label == "ID Codes") { Indentation = parentGroup.Indentation + 1 };
        }

        /// <summary>
        /// Adds a new base group to the filter
        /// </summary>
        /// <param name="filter">The filter that will be the parent for the new group</param>
        /// <returns>The newly added group</returns>
        public FilterGroupViewModel AddNewBaseGroupAttribute(FilterEditorViewModel filter)
        {
            if (filter == null)
            {
                throw new ArgumentNullException(nameof(filter));
            }

            // Base groups go straight into the filter's top-level list with Indentation 1; the
            // filter's own status is not changed here.
            var parent = filter.Model;
            var model = new FilterGroupStruc
            {
                FilterType = FilterTypeEnum.Any,
                filterFields = new phdBaseListCl<FilterFieldsStruc>(),
                subGroups = new phdBaseListCl<FilterGroupStruc>(),
                Status = RecordStatus.Clean
            };

            parent.filterGroups.Add(model);

            return new FilterGroupViewModel(model) { Indentation = 1 };
        }

        /// <summary>
        /// Moves a group and all its ancestors to a new parent group
        /// </summary>
        public void MoveGroupToNewParent(FilterGroupViewModel group, FilterGroupViewModel originalParent, FilterGroupViewModel newParent, int index)
        {
            // ReSharper disable PossibleNullReferenceException
            if (group == null)
            {
                throw new ArgumentNullException(nameof(group));
            }

            if (originalParent == null)
            {
                throw  new ArgumentNullException(nameof(originalParent));
            }

            if (newParent == null)
            {
                throw new ArgumentNullException(nameof(newParent));
            }

            var model = group.Model;
            var oldParent = originalParent.Model;
            var parent = newParent.Model;

            // For a move within the same parent, the index was computed before removal: with [A,
            // B, C] and A moved to index 2, index becomes 1, and after removal [B, C] becomes [B,
            // A, C].
            if (ReferenceEquals(originalParent, newParent))
            {
                if (parent.subGroups.IndexOf(model) < index)
                {
                    // recalculate the index since the group will be removed from its current location
                    index--;
                }
            }

            // The group is removed only if the old parent holds it, yet the old parent is marked
            // Change in either case.
            if (oldParent.subGroups.Contains(model))
            {
                oldParent.subGroups.Remove(model);
            }

            oldParent.Status = RecordStatus.Change;

            // The group is re-linked to its new parent's FilterGroupId, and the old parent, the
            // group and the new parent are all marked Change.
            model.ParentGroupId = parent.FilterGroupId;
            model.Status = RecordStatus.Change;

            parent.Status = RecordStatus.Change;

            // A negative or too-large index appends to the new parent's subgroups.
            if (index < 0 || index >= parent.subGroups.Count)
            {
                parent.subGroups.Add(model);
            }
            else
            {
                parent.subGroups.Insert(index, model);
            }
        // ReSharper restore PossibleNullReferenceException
        }

        /// <summary>
        /// Moves a group and all its ancestors to a new parent group
        /// </summary>
        public void MoveGroupToNewParent(FilterGroupViewModel group, FilterGroupViewModel originalParent, FilterEditorViewModel newParent, int index)
        {
            if (group == null)
            {
                throw new ArgumentNullException(nameof(group));
            }

            if (originalParent == null)
            {
                throw new ArgumentNullException(nameof(originalParent));
            }
            if (newParent == null)
            {
                throw new ArgumentNullException(nameof(newParent));
            }

            var model = group.Model;
            var oldParent = originalParent.Model;
            // The target is the filter itself, so the group becomes top-level; old and new parents
            // differ in type, so no same-parent index adjustment is needed.
            var parent = newParent.Model;

            if (oldParent.subGroups.Contains(model))
            {
                oldParent.subGroups.Remove(model);
            }

            oldParent.Status = RecordStatus.Change;

            // ParentGroupId 0 is what this class sets for groups that sit directly in the filter's
            // filterGroups list.
            model.ParentGroupId = 0;
            model.Status = RecordStatus.Change;

            parent.Status = RecordStatus.Change;

            // A negative or too-large index appends to the filter's top-level groups.
            if (index < 0 || index >= parent.filterGroups.Count)
            {
                parent.filterGroups.Add(model);
            }
            else
            {
                parent.filterGroups.Insert(index, model);
            }
        }

        /// <summary>
        /// Moves a group and all its ancestors to a new parent group
        /// </summary>
        public void MoveGroupToNewParent(FilterGroupViewModel group, FilterEditorViewModel originalParent, FilterGroupViewModel newParent, int index)
        {
            if (group == null)
            {
                throw new ArgumentNullException(nameof(group));
            }

            if (originalParent == null)
            {
                throw new ArgumentNullException(nameof(originalParent));
            }

            if (newParent == null)
            {
                throw new ArgumentNullException(nameof(newParent));
            }

            var model = group.Model;
            var oldParent = originalParent.Model;
            // The group leaves the filter's top-level list and becomes a subgroup of newParent.
            var parent = newParent.Model;
            
            if (oldParent.filterGroups.Contains(model))
            {
                oldParent.filterGroups.Remove(model);
            }

            oldParent.Status = RecordStatus.Change;

            // The group takes the new parent's FilterGroupId, the inverse of setting 0 when a
            // group moves to the top level.
            model.ParentGroupId = parent.FilterGroupId;
            model.Status = RecordStatus.Change;

            parent.Status = RecordStatus.Change;

            if (index < 0 || index >= parent.subGroups.Count)
            {
                parent.subGroups.Add(model);
            }
            else
            {
                parent.subGroups.Insert(index, model);
            }
        }

        /// <summary>
        /// Moves a group and all its ancestors to a new parent group
        /// </summary>
        public void MoveGroupToNewParent(FilterGroupViewModel group, FilterEditorViewModel originalParent, FilterEditorViewModel newParent, int index)
        {
            if (group == null)
            {
                throw new ArgumentNullException(nameof(group));
            }

            if (originalParent == null)
            {
                throw new ArgumentNullException(nameof(originalParent));
            }

            if (newParent == null)
            {
                throw new ArgumentNullException(nameof(newParent));
            }

            var model = group.Model;
            var oldParent = originalParent.Model;
            var parent = newParent.Model;

            // Same index correction as the group-to-group move, applied to the top-level list:
            // moving the first of three groups to index 2 places it between the other two.
            if (ReferenceEquals(originalParent, newParent))
            {
                if (parent.filterGroups.IndexOf(model) < index)
                {
                    // recalculate the index since the group will be removed from its current location
                    index--;
                }
            }

            if (oldParent.filterGroups.Contains(model))
            {
                oldParent.filterGroups.Remove(model);
            }

            oldParent.Status = RecordStatus.Change;

            // The group stays at the top level, so its parent link remains 0.
            model.ParentGroupId = 0;
            model.Status = RecordStatus.Change;

            parent.Status = RecordStatus.Change;

            if (index < 0 || index >= parent.filterGroups.Count)
            {
                parent.filterGroups.Add(model);
            }
            else
            {
                parent.filterGroups.Insert(index, model);
            }
        }

        /// <summary>
        /// Moves a field from one parent group to another
        /// </summary>
        /// <param name="field">The field to move</param>
        public void MoveFieldToNewParent(FilterFieldViewModel field, FilterGroupViewModel newParent, FilterGroupViewModel originalParent, int insertIndex)
        {
            if (field == null)
            {
                throw new ArgumentNullException(nameof(field));
            }

            if (originalParent == null)
            {
                throw new ArgumentNullException(nameof(originalParent));
            }

            if (newParent == null)
            {
                throw new ArgumentNullException(nameof(newParent));
            }

            // newParent comes before originalParent in this signature, unlike the group moves.
            var parent = newParent.Model;
            var oldParent = originalParent.Model;
            var model = field.Model;

            // No index correction is made here, so insertIndex refers to the list after removal:
            // with [A, B, C] and A moved to index 2, the list becomes [B, C], index 2 equals the
            // count, and A is appended to give [B, C, A].
            if (oldParent.filterFields.Contains(model))
            {
                oldParent.filterFields.Remove(model);
            }

            model.Status = RecordStatus.Change;

            // ReSharper disable once InvertIf
            if (insertIndex < 0 || insertIndex >= parent.filterFields.Count)
            {
                parent.filterFields.Add(model);
            }
            else
            {
                parent.filterFields.Insert(insertIndex, model);
            }

            // Only the new parent is marked Change; the old parent's status is left as is.
            parent.Status = RecordStatus.Change;
        }

        /// <summary>
        /// Deletes a group and its children
        /// </summary>
        public void DeleteGroup(FilterGroupViewModel group, FilterGroupViewModel parentGroup)
        {
            if (group == null)
            {
                throw new ArgumentNullException(nameof(group));
            }

            if (parentGroup == null)
            {
                throw new ArgumentNullException(nameof(parentGroup));
            }

            // The group's children are emptied before it is detached from its parent.
            group.Model.subGroups.Clear();
            group.Model.filterFields.Clear();
            // ReSharper disable once PossibleNullReferenceException
            parentGroup.Model.subGroups.Remove(group.Model);
            // The parent is marked Change even when the group was not in its subgroups.
            parentGroup.Model.Status = RecordStatus.Change;
        }

        /// <summary>
        /// Deletes a group and its children from the base filter group
        /// </summary>
        public void DeleteGroup(FilterGroupViewModel group, FilterEditorViewModel filter)
        {
            if (group == null)
            {
                throw new ArgumentNullException(nameof(group));
            }

            if (filter == null)
            {
                throw new ArgumentNullException(nameof(filter));
            }

            // Same as the group overload, but the group is removed from the filter's top-level
            // list and the filter is marked Change.
            group.Model.subGroups.Clear();
            group.Model.filterFields.Clear();
            filter.Model.filterGroups.Remove(group.Model);
            filter.Model.Status = RecordStatus.Change;
        }

        /// <summary>
        /// Deletes a field from a group
        /// </summary>
        public void DeleteField(FilterFieldViewModel field, FilterGroupViewModel parentGroup)
        {
            if (field == null)
            {
                throw new ArgumentNullException(nameof(field));
            }

            if (parentGroup == null)
            {
                throw new ArgumentNullException(nameof(parentGroup));
            }

            // The field is removed by equality; if it is absent, nothing is removed but the group
            // is still marked Change.
            parentGroup.Model.filterFields.Remove(field.Model);
            parentGroup.Model.Status = RecordStatus.Change;
        }

        /// <summary>
        /// Removes all attributes excluding the first two items, clears the second item
        /// </summary>
        public void ClearAttributesAfterFirstChild(FilterEditorViewModel filter)
        {
            if (filter == null)
            {
                throw new ArgumentNullException(nameof(filter));
            }

            var model = filter.Model;

            // Only an empty group list returns early; the code below reads index 1, so it needs at
            // least two groups.
            if (model.filterGroups.Count < 1)
            {
                return;
            }

            // ReSharper disable once PossibleNullReferenceException   - we have checked the count of groups in the model
            var groupModel = filter.Model.filterGroups[1];
            // The second top-level group (the one CreateBaseGroups indents) keeps its place, but
            // its subgroups and fields are emptied.
            groupModel.subGroups.Clear();
            groupModel.filterFields.Clear();
            groupModel.Status = RecordStatus.Change;
            // ReSharper disable once PossibleNullReferenceException   - we have checked the count of groups in the model
            for (int i = model.filterGroups.Count - 1, end = 2; i >= end; i--)
            {
                // Groups are removed from the end down to index 2 so the remaining indices stay
                // valid: with five groups, indices 4, 3 and 2 go and 0 and 1 stay.
                model.filterGroups.RemoveAt(i);
            }

            filter.Model.Status = RecordStatus.Change;
        }

        /// <summary>
        /// Shared write path for add and delete: it saves with the given operation, copies
        /// C_ListFilterId into FilterId and rebuilds the label cache.
        /// </summary>
        private void SaveFilter(FilterStruc filter, SortFilterOperation operation = SortFilterOperation.Add)
        {
            if (filter == null)
            {
                throw new ArgumentNullException(nameof(filter));
            }

            _filterData.Save(filter, operation);
            filter.FilterId = filter.C_ListFilterId;

            LoadFilterLabels();
        }

        private FilterStruc CopyFilter(FilterStruc filter, string newLabel)
        {
            if (filter == null)
            {
                throw new ArgumentNullException(nameof(filter));
            }

            // The copy's label is checked against the cached labels, so labels must already be
            // loaded.
            var currentLabels = _filterLabels.Select(s => s.Value).ToList();

            // An empty newLabel gives a unique " Copy {0}" label from the source label; any other
            // value, including null, is used as given. Filters at the PRIVARA protection level
            // copy as Public, and all others copy as Private, owned by the current user.
            var filterCopy = new FilterStruc
            {
                Label = newLabel == "" ? filter.Label.GetUniqueLabel(currentLabels, " Copy {0}", 60) : newLabel,
                GroupLabel = filter.GroupLabel,
                ProtectionLevel = (int)filter.ProtectionLevel == (int)ProtectionLevels.PRIVARA ? ProtectionLevels.Public : ProtectionLevels.Private,
                UserId = CurrentUserClass.Instance.CurrentUserId,
                FilterId = -1,
                C_ListFilterId = -1,
                Description = filter.Description,
                FilterType = filter.FilterType,
                filterGroups = new phdBaseListCl<FilterGroupStruc>()
            };

            // The source groups are deep-copied, replacing the empty list set in the initializer.
            filterCopy.filterGroups = CopyGroups(filter.filterGroups);

            // A source without groups still yields the two base groups every filter carries.
            if (filterCopy.filterGroups.Count == 0)
            {
                // All filters contain the empty group and a no filter group
                foreach (var group in CreateBaseGroups())
                {
                    filterCopy.filterGroups.Add(group.Model);
                }
            }

            return filterCopy;
        }

        /// <summary>
        /// Recursively deep-copies groups, subgroups and fields into new objects, so edits to the
        /// copy never reach the source lists.
        /// </summary>
        private phdBaseListCl<FilterGroupStruc> CopyGroups(IList<FilterGroupStruc> groups)
        {
            var newItems = new phdBaseListCl<FilterGroupStruc>();
            // A null or empty list yields a new empty list, which also ends the recursion at leaf
            // groups.
            if (groups == null
                || groups.Count == 0)
            {
                return newItems;
            }

            foreach (var group in groups)
            {
                // Only the type, indent and sequence are copied; ids, parent links, LinkLevel and
                // status are left at their defaults for the new record.
                var newGroup = new FilterGroupStruc
                {
                    FilterType = group.FilterType,
                    Indent = group.Indent,
                    Sequence = group.Sequence,
                    filterFields = new phdBaseListCl<FilterFieldsStruc>(),
                    subGroups = new phdBaseListCl<FilterGroupStruc>()
                };

                foreach (var filterField in group.filterFields)
                {
                    var newField = new FilterFieldsStruc()
                    {
                        C_ListColumnsId = filterField.C_ListColumnsId,
                        ColumnType = filterField.ColumnType,
                        FilterConjunction = filterField.FilterConjunction,
                        FilterOperator = filterField.FilterOperator,
                        FilterValue = filterField.FilterValue,
                        Sequence = filterField.Sequence
                    };

                    newGroup.filterFields.Add(newField);
                }

                // Subgroups are copied recursively, depth first, before the group is added.
                var childGroups = CopyGroups(group.subGroups);
                // ReSharper disable once PossibleNullReferenceException      - it is checked in copygroups method
                newGroup.subGroups.AddRange(childGroups);

                newItems.Add(newGroup);
            }

            return newItems;
        }

        private SavedItemViewModel CreateSavedItem(FilterStruc filter)
        {
            if (filter == null)
            {
                throw new ArgumentNullException(nameof(filter));
            }

            // Only a protected filter labelled exactly "No Filter" (case-sensitive) is read-only,
            // and the label is the only search text.
            return new SavedItemViewModel
            {
                Label = filter.Label,
                GroupLabel = filter.GroupLabel,
                Id = filter.FilterId,
                IsReadOnly = filter.DoNotDelete && filter.Label == "No Filter",
                ProtectionLevel = filter.ProtectionLevel,
                UserId = filter.UserId,
                SearchOptions = new List<string>() { filter.Label }
            };
        }

        private IEnumerable<FilterAttributeViewModel> GetChildAttributes(FilterGroupStruc group, IList<C_ListColumnsStruc> columns)
        {
            if (group == null)
            {
                throw new ArgumentNullException(nameof(group));
            }

            if (columns == null)
            {
                throw new ArgumentNullException(nameof(columns));
            }

            var attributes = new List<FilterAttributeViewModel>();
            // Alternate shading restarts at 0 for each group and toggles per field: 0, 1, 0, and
            // so on.
            var alternateIndex = false;
            // ReSharper disable PossibleNullReferenceException   - The model struct will never have a null collection list
            var count = group.filterFields.Count;
            for (var i = 0; i < count; i++)
            {
                var field = group.filterFields[i];
                // sourceColumn is null when the field's column is not queryable; the search below
                // then finds no group and the "ID Codes" flag is false.
                var sourceColumn = columns.FirstOrDefault(column => column.C_ListColumnsId == field.C_ListColumnsId);

                C_ListColumnGroupsStruc parentGroup = null;
                // Matched by reference because the columns list holds the same objects as
                // _queryableFields; with no break, the last group containing the column wins.
                foreach (var grp in _queryableFields)
                {
                    if (grp.ColumnsList.Any(struc => ReferenceEquals(struc, sourceColumn)))
                    {
                        parentGroup = grp;
                    }
                }

                // Fields use the raw LinkLevel while groups use LinkLevel - 1, so at LinkLevel 2 a
                // group sits at 1 and its fields at 2. With three fields, the first is IsTop and
                // the last is IsBottom; a single field is both IsSingle and IsBottom.
                var attribute = new FilterFieldViewModel(field, sourceColumn, parentGroup?.Label == "ID Codes")
                {
                    Indentation = group.LinkLevel,
                    AlternateIndex = alternateIndex ? 1 : 0,
                    IsTop = i == 0 && count > 1,
                    IsSingle = i == 0 && count == 1,
                    IsBottom = i == count - 1
                };

                attributes.Add(attribute);

                alternateIndex = !alternateIndex;
            }

            // Subgroups follow the group's own fields, each followed by its own recursive
            // contents.
            foreach (var subGroup in group.subGroups)
            {
                var attribute = new FilterGroupViewModel(subGroup) { Indentation = GetIndentation(subGroup.LinkLevel) };
                attributes.Add(attribute);

                var childAttributes = GetChildAttributes(subGroup, columns);
                attributes.AddRange(childAttributes);
            }
            
            // ReSharper restore PossibleNullReferenceException
            return attributes;
        }

        /// <summary>
        /// Builds the two empty Any-type groups every filter starts with; only the second is
        /// indented.
        /// </summary>
        private IEnumerable<FilterGroupViewModel> CreateBaseGroups()
        {
            // All filters contain an empty group and a no filter group
            var groups = new List<FilterGroupStruc>
            {
                new FilterGroupStruc
                {
                    FilterType = FilterTypeEnum.Any,
                    filterFields = new phdBaseListCl<FilterFieldsStruc>(),
                    subGroups = new phdBaseListCl<FilterGroupStruc>(),
                    Status = RecordStatus.Clean
                },
                new FilterGroupStruc
                {
                    FilterType = FilterTypeEnum.Any,
                    filterFields = new phdBaseListCl<FilterFieldsStruc>(),
                    subGroups = new phdBaseListCl<FilterGroupStruc>(),
                    Status = RecordStatus.Clean
                }
            };

            // ToList materializes the view models so the Indentation set next stays on the
            // returned objects instead of on ones a deferred Select would rebuild.
            var viewModels = groups.Select(model => new FilterGroupViewModel(model)).ToList();
            viewModels[1].Indentation = 1;
            return viewModels;
        }

        /// <summary>
        /// Worked values: LinkLevel 0 and 1 both map to 0, and LinkLevel 3 maps to 2.
        /// </summary>
        private int GetIndentation(int linkLevel)
        {
            switch (linkLevel)
            {
                case 0:
                    // Top items have an indentation of 0, so move the child items (with link level of 0) to match this indentation
                    return 0;
                default:
                    // Child items (with link level of 1 or higher) are indented one full level
                    // The minus 1 is to account for the top item
                    return linkLevel - 1;
            }
        }

        /// <summary>
        /// Public way to fill the label cache that GetUniqueLabel, IsLabelUnique, CopyItem and
        /// SaveItem read.
        /// </summary>
        public void LoadLabels()
        {
            LoadFilterLabels();
        }

        private void LoadFilterLabels()
        {
            // Keys are FilterId values, which are the ids SaveItem, IsLabelUnique and
            // GetItemOptions match on.
            _filterLabels = _filterData.getFilters().Select(filter => new KeyValuePair<int, string>(filter.FilterId, filter.Label)).ToList();
        }
    }
}
