/*
 * Turns group options into sorted, two-level view-model trees for a global editor, where each
 * group is a parent node and its field options are its children. One path wraps TreeItemViewModel
 * nodes in a TreeItemsViewModel that uses a dialog search strategy. The other returns
 * ItemViewModel groups in a SortableObservableCollection. Both paths share the field and
 * search-option builders, so every field gets its group's id and a search list. The class also
 * checks that a drop command parameter is complete.
 */
using System.Collections.Generic;
using System.Linq;
using PRIVARA.GlobalEditor;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.GlobalEditor
{
    public class GlobalEditorUtilities
    {
        /// <summary>
        /// A null argument gives an empty Items collection rather than null, so Items is always
        /// set.
        /// </summary>
        public TreeItemsViewModel CreateTreeItemsViewModel(IEnumerable<GeGroupOption> groupOptions = null)
        {
            return new TreeItemsViewModel
            {
                Items = groupOptions == null ? new System.Collections.ObjectModel.ObservableCollection<TreeItemViewModel>() : CreateGroups(groupOptions),
                SearchStrategy = new DialogSearchStrategy()
            };
        }

        /// <summary>
        /// The checks short-circuit left to right, so DroppedItems is tested for null before Count
        /// is read. The result is true only when there is at least one dropped item and a target.
        /// </summary>
        public bool ValidateParameter(DropCommandParameter parameter)
        {
            return parameter != null 
                && parameter.DroppedItems != null 
                && parameter.DroppedItems.Count > 0
                && parameter.TargetObject != null;
        }

        #region Private Functions

        private System.Collections.ObjectModel.ObservableCollection<TreeItemViewModel> CreateGroups(IEnumerable<GeGroupOption> groupOptions)
        {
            if (groupOptions == null)
            {
                return new System.Collections.ObjectModel.ObservableCollection<TreeItemViewModel>();
            }

            var groups = new List<TreeItemViewModel>();

            foreach(var groupOption in groupOptions)
            {
                // Create group view model
                var group = CreateGroupViewModel(groupOption);

                var fields = new List<GlobalEditorFieldViewModel>();
                // Add nested fields
                foreach (var fieldOption in groupOption.FieldList)
                {
                    var field = CreateFieldViewModel(fieldOption);

                    if (field != null)
                    {
                        // Each child stores its group's GroupOptionId as CategoryId, which links
                        // it back to its parent. Its search list also holds the group label, so
                        // searching for the group name finds the group's fields too.
                        field.CategoryId = group.Value;
                        field.SearchOptions = CreateSearchOptions(field, group.Text);

                        fields.Add(field);
                    }
                }

                // Sort the field alphabetically and add to the list
                group.Children = new System.Collections.ObjectModel.ObservableCollection<TreeItemViewModel>(fields.OrderBy(vm => vm.Text));

                // Groups are added in input order and sorted once on return. For example, labels
                // "Patient" then "Address" come out as Address, Patient.
                groups.Add(group);
            }

            // Return sorted groups
            return new System.Collections.ObjectModel.ObservableCollection<TreeItemViewModel>(groups.OrderBy(vm => vm.Text));
        }

        /// <summary>
        /// A null option gives a blank node with default Text and Value rather than null.
        /// </summary>
        private TreeItemViewModel CreateGroupViewModel(GeGroupOption groupOption)
        {
            var group = new TreeItemViewModel();

            if(groupOption == null)
            {
                return group;
            }

            group.Text = groupOption.Label;
            group.ToolTip = groupOption.Description;
            group.Value = groupOption.GroupOptionId;

            return group;
        }

        private GlobalEditorFieldViewModel CreateFieldViewModel(StandardEditorOption fieldOption)
        {
            var field = new GlobalEditorFieldViewModel();

            if(fieldOption == null)
            {
                return field;
            }

            field.Text = fieldOption.Label;
            field.ToolTip = fieldOption.OptionHint;
            field.Value = fieldOption.OptionFieldId;
            // An empty process function is normalised to null, so later code only has to test for
            // null. IsActivatable follows the same test. For example, "" gives ProcessFunction
            // null and IsActivatable false, while "calc" gives both set.
            field.ProcessFunction = !string.IsNullOrEmpty(fieldOption.ProcessFunction) 
                ? fieldOption.ProcessFunction 
                : null;

            field.IsActivatable = !string.IsNullOrEmpty(
                fieldOption.ProcessFunction);

            return field;
        }

        /// <summary>
        /// The list order is field text, then the group name if it is not blank, then any meta
        /// tags. For example, field "Name" in group "Patient" gives ["Name", "Patient"], and a
        /// blank group gives ["Name"]. Callers in this class never pass meta tags.
        /// </summary>
        private IList<string> CreateSearchOptions(TreeItemViewModel field, string groupName, IList<string> metaTags = null)
        {
            var searchOptions = new List<string>();

            searchOptions.Add(field.Text);

            if (!string.IsNullOrWhiteSpace(groupName))
            {
                searchOptions.Add(groupName);
            }

            if(metaTags != null)
            {
                foreach (var metaTag in metaTags)
                {
                    searchOptions.Add(metaTag);
                }
            }

            return searchOptions;
        }

        #region Items Related

        /// <summary>
        /// A null list gives an empty collection. Otherwise the groups are built the same way as in
        /// the tree path, but as ItemViewModel.
        /// </summary>
        public SortableObservableCollection<ItemViewModel> CreateItemsViewModel(IList<GeGroupOption> options)
        {
            var itemViewModels = new SortableObservableCollection<ItemViewModel>();

            if (options != null)
            {
                return
                    CreateFilteredGroups(options);
            }

            return new SortableObservableCollection<ItemViewModel>();
        }

        private SortableObservableCollection<ItemViewModel> CreateFilteredGroups(IEnumerable<GeGroupOption> groupOptions)
        {
            if (groupOptions == null)
            {
                return new SortableObservableCollection<ItemViewModel>();
            }

            var groups = new List<ItemViewModel>();

            foreach (var groupOption in groupOptions)
            {
                // Create group view model
                var group = CreateGroupItemViewModel(groupOption);

                var fields = new List<GlobalEditorFieldViewModel>();
                // Add nested fields
                foreach (var fieldOption in groupOption.FieldList)
                {
                    var field = CreateFieldViewModel(fieldOption);

                    if (field != null)
                    {
                        field.CategoryId = group.Value;
                        field.SearchOptions = CreateSearchOptions(field, group.Text);

                        fields.Add(field);
                    }
                }

                // Sort the field alphabetically and add to the list
                group._items = new SortableObservableCollection<TreeItemViewModel>(fields.OrderBy(vm => vm.Text));

                groups.Add(group);
            }

            // Return sorted groups
            return new SortableObservableCollection<ItemViewModel>(groups.OrderBy(vm => vm.Text));
        }

        /// <summary>
        /// Mirrors CreateGroupViewModel for the ItemViewModel type: a null option gives a blank
        /// group, and otherwise the label, description and id are copied.
        /// </summary>
        private ItemViewModel CreateGroupItemViewModel(GeGroupOption groupOption)
        {
            var group = new ItemViewModel();

            if (groupOption == null)
            {
                return group;
            }

            group.Text = groupOption.Label;
            group.ToolTip = groupOption.Description;
            group.Value = groupOption.GroupOptionId;

            return group;
        }

        #endregion

        #endregion
    }
}
