/*
 * Keeps the grid's expanded group-by rows in step with a bound collection of
 * GroupDataItemViewModel entries. Each entry names a group by its path of group values, from the
 * top level down. Expanding or collapsing a group in the grid adds or removes its entry, and
 * adding or removing entries expands or collapses the matching group. A newly assigned collection
 * expands the groups it lists once the grid is loaded. UpdatingCollectionFromGrid and
 * UpdatingGridFromCollection stop each side's change from echoing back, and syncing pauses while
 * AllExpandedChangedByUser is set.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.ViewModels;

namespace PRIVARA.Behaviors.IGGrid
{
    public class GroupExpandedObjectsBehavior : ExpandedRecordsBehavior<ObservableCollection<object>>
    {
        protected override void AssociatedObjectRecordExpanded(object sender, RecordExpandedEventArgs e)
        {
            base.AssociatedObjectRecordExpanded(sender, e);

            if (Collection == null || UpdatingGridFromCollection || AllExpandedChangedByUser)
                return;

            // Only group-by rows are tracked; expanding an ordinary data record leaves the
            // collection unchanged.
            var groupRecord = e.Record as GroupByRecord;
            if (groupRecord == null)
                return;

            UpdatingCollectionFromGrid = true;

            // This view model exists only to compute the Key for the group's path. If an entry
            // with an equal Key is already stored, the group is already recorded and no duplicate
            // is added.
            var groupRecordViewModel = new GroupDataItemViewModel { Path = GetGroupPath(groupRecord) };
            var target = Collection.FirstOrDefault(item =>
            {
                var vm = item as GroupDataItemViewModel;
                if (vm == null)
                    return false;
                return vm.Key == groupRecordViewModel.Key;
            });
            if (target == null)
                Collection.Add(groupRecordViewModel);

            UpdatingCollectionFromGrid = false;
        }

        protected override void AssociatedObjectRecordCollapsed(object sender, RecordCollapsedEventArgs e)
        {
            base.AssociatedObjectRecordCollapsed(sender, e);

            if (Collection == null || UpdatingGridFromCollection || AllExpandedChangedByUser)
                return;

            var groupRecord = e.Record as GroupByRecord;
            if (groupRecord == null)
                return;

            UpdatingCollectionFromGrid = true;

            var groupRecordViewModel = new GroupDataItemViewModel { Path = GetGroupPath(groupRecord) };
            var target = Collection.FirstOrDefault(item =>
            {
                var vm = item as GroupDataItemViewModel;
                if (vm == null)
                    return false;
                return vm.Key == groupRecordViewModel.Key;
            });
            // Removes the stored entry found by Key, not the temporary view model, which was never
            // added to the collection.
            if (target != null)
                Collection.Remove(target);

            UpdatingCollectionFromGrid = false;
        }

        protected override void ItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.ItemsCollectionChanged(sender, e);

            if (UpdatingCollectionFromGrid || AllExpandedChangedByUser)
                return;

            // While this flag is set, the record handlers above ignore any expand or collapse
            // events raised by the changes below, so those changes are not written back to the
            // collection.
            UpdatingGridFromCollection = true;
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    var viewModel = item as GroupDataItemViewModel;
                    if (viewModel != null)
                    {
                        // An entry whose path no longer resolves to a group row is skipped without
                        // error.
                        var groupRecord = GetGroupRecordFromPath(viewModel.Path);
                        if (groupRecord != null)
                            groupRecord.IsExpanded = true;
                    }
                }
            }
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    var viewModel = item as GroupDataItemViewModel;
                    if (viewModel != null)
                    {
                        var groupRecord = GetGroupRecordFromPath(viewModel.Path);
                        if (groupRecord != null)
                            groupRecord.IsExpanded = false;
                    }
                }
            }
            UpdatingGridFromCollection = false;
        }

        protected override void OnItemsPropertyChanged(ObservableCollection<object> newCollection)
        {
            base.OnItemsPropertyChanged(newCollection);

            // Looking up a record needs the grid's records, so a collection assigned before the
            // grid loads is not applied here.
            if (!AssociatedObject.IsLoaded)
                return;

            if (newCollection == null)
                return;

            UpdatingGridFromCollection = true;
            // This only expands the listed groups; rows that are already expanded but missing from
            // the new collection stay as they are.
            var records = newCollection.Where(item => item is GroupDataItemViewModel).Cast<GroupDataItemViewModel>().Select(vm => GetGroupRecordFromPath(vm.Path)).Where(record => record != null);
            foreach (var record in records)
                record.IsExpanded = true;
            UpdatingGridFromCollection = false;
        }

        protected override void UpdateCollection(Record record, ExpandAction action)
        {
            base.UpdateCollection(record, action);

            if (Collection == null)
                return;

            var groupRecord = record as GroupByRecord;
            // Group rows without children are not recorded. An Expand adds the entry only if it is
            // absent and a Collapse removes it only if present, so repeating an action never
            // leaves duplicate entries.
            if (groupRecord == null || !groupRecord.HasChildren)
                return;

            var groupRecordViewModel = new GroupDataItemViewModel { Path = GetGroupPath(groupRecord) };
            var target = Collection.FirstOrDefault(item =>
            {
                var vm = item as GroupDataItemViewModel;
                if (vm == null)
                    return false;
                return vm.Key == groupRecordViewModel.Key;
            });
            if (action == ExpandAction.Expand && target == null)
                Collection.Add(groupRecordViewModel);
            else if (action == ExpandAction.Collapse && target != null)
                Collection.Remove(target);
        }

        private IList<string> GetGroupPath(GroupByRecord groupRecord)
        {
            if (groupRecord == null)
                throw new ArgumentNullException("groupRecord");

            // Example: a row with value B under group A is built as [B, A;] and then reversed to
            // [A;, B], top level first.
            var path = new List<string>();
            path.Add(Convert.ToString(groupRecord.Value));

            var parentGroupRecord = groupRecord.ParentRecord as GroupByRecord;
            while (parentGroupRecord != null)
            {
                // The ";" suffix is part of the stored path, and GetGroupRecordByValue accepts a
                // value with or without it.
                path.Add(parentGroupRecord.Value + ";");
                parentGroupRecord = parentGroupRecord.ParentRecord as GroupByRecord;
            }

            path.Reverse();
            return path;
        }

        private GroupByRecord GetGroupRecordFromPath(IEnumerable<string> path)
        {
            if (path == null)
                return null;

            GroupByRecord parentRecord = null;
            // Moves down one grouping level per path element, starting from the grid's top-level
            // records. An element with no match ends the walk with null, and an empty path also
            // returns null.
            foreach (var value in path)
            {
                var childRecord = GetGroupRecordByValue(parentRecord, value);
                if (childRecord == null)
                    return null;

                parentRecord = childRecord;
            }
            return parentRecord;
        }

        private GroupByRecord GetGroupRecordByValue(GroupByRecord parentRecord, string value)
        {
            var records = parentRecord == null ? AssociatedObject.Records : parentRecord.ChildRecords;

            // A level whose first record is not a group row counts as having no groups, so a path
            // that reaches ungrouped data ends here.
            if (records.Count == 0 || !(records[0] is GroupByRecord))
                return null;

            return records.FirstOrDefault(item =>
            {
                var groupRecord = item as GroupByRecord;
                if (groupRecord == null)
                    return false;
                var text = Convert.ToString(groupRecord.Value);
                // Group values are compared as strings, so [A;, B] first matches top-level A
                // through the suffixed form and then child B by its plain text.
                return text == value || text + ";" == value;
            }) as GroupByRecord;
        }
    }
}
