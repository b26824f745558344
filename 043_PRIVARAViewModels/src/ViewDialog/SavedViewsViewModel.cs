/*
 * Builds the grouped tree of saved views for the view dialog through the base class's load hooks.
 * Refresh sets a reload flag, remembers which groups are expanded and calls LoadData.
 * UiThreadBegin reloads the dialog's sorts when the flag is set. OnWorkerThreadBegin groups the
 * sorts by group label into SourceData, and the AddingNew handlers turn group and view entries
 * into nodes. UiThreadAfter restores expansion and selects the current sort.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Framework;

namespace PRIVARA.ViewModels.ViewDialog
{
    public class SavedViewsViewModel : SearchableTreeViewModel<TreenodeGroupsViewModel, SavedViewViewModel>
    {
        #region TreenodeViewModel overrides
        // override the newable functions/properties
        protected override void OnAddingNewTreenodeGroup(object sender, AddingNewEventArgs e)
        {
            // GroupSrcData must have the same shape as a SourceData entry, with the group label as
            // key and its views as value; two groups with equal labels get the same Id because Id
            // is the label's hash code.
            KeyValuePair<object, List<object>> groupnode = (KeyValuePair<object, List<object>>)this.GroupSrcData;
            var result = new TreenodeGroupsViewModel() { Id = groupnode.Key.GetHashCode(), Text = groupnode.Key as string, TreeParent = this };
            // The group's child view nodes are built at once from its list of views.
            result.Children = LoadDataWorkerThreadCreateTreeNodes(result, groupnode.Value);
            e.NewObject = result;
        }

        protected override void OnAddingNewTreenode(object sender, AddingNewEventArgs e)
        {
            // NodeSrcData pairs the parent group node with one view object, which must be a
            // SortOrderStruc, otherwise sort is null and reading Label throws.
            var tupple = (KeyValuePair<TreenodeGroupsViewModel, object>)this.NodeSrcData;
            SortOrderStruc sort = tupple.Value as SortOrderStruc;

            // Id comes from the label's hash code, and the empty child collection leaves the view
            // node without children.
            e.NewObject = new SavedViewViewModel()
            {
                Id = sort.Label.GetHashCode(),
                Text = sort.Label,
                IsPublic = sort.IsPublic,
                Model = sort,
                Parent = tupple.Key,
                Children = new System.Collections.ObjectModel.ObservableCollection<TreenodeViewModel>()
            };
        }
        protected override void UiThreadBegin()
        {
            // Clearing the flag means later loads reuse the already loaded Sorts until Refresh
            // sets it again.
            if (RefreshListFromDb)
            {
                ViewDialogViewModel.Instance.LoadSorts();
                RefreshListFromDb = false;
            }
        }
        protected override void OnWorkerThreadEnd()
        {
        }
        protected override void OnWorkerThreadBegin()
        {
            // Null entries are dropped and views are sorted by group label, then label, so each
            // group's views are adjacent, which the loop below relies on; for example A/x, B/y,
            // A/z becomes A/x, A/z, B/y, giving groups A and B.
            var items = ViewDialogViewModel.Instance.Sorts
                 .Where(item => item.Value != null)  // Ensure no null items
                    .OrderBy(item => item.Value.GroupLabel)
                    .ThenBy(item => item.Value.Label)
                    .Select(item => new { Key = item.Value.GroupLabel, Item = item })
                    .ToList();

            var dict = new Dictionary<object, List<object>>();
            List<object> grouplist = new List<object>();

            // The first view always starts a group, so views whose group label is empty are
            // put into dict like any other group.
            string previousGroup = string.Empty;
            foreach (var item in items)
            {
                // A new group list starts on the first item or whenever the label differs from the
                // previous one.
                if (grouplist.Count == 0 || item.Key != previousGroup)
                {
                    grouplist = new List<object>();
                    previousGroup = item.Key;
                    dict.Add(previousGroup, grouplist);
                }
                grouplist.Add(item.Item.Value);
            }

            // Disposable group keys and view objects from the previous load are disposed before
            // SourceData is replaced.
            if (this.SourceData != null)
            {
                foreach (var groupNode in this.SourceData)
                {
                    if (groupNode.Key is IDisposable groupNodeKeyGroupName)
                    {
                        groupNodeKeyGroupName.Dispose();
                    }
                    foreach (var childNode in groupNode.Value)
                    {
                        if (childNode is IDisposable disposableChildNode)
                        {
                            disposableChildNode.Dispose();
                        }
                        
                    }
                }
            }
            this.SourceData = dict;
        }

        protected override void UiThreadAfter()
        {
            // The tree has just been rebuilt, so expansion and selection are reapplied to the new
            // node objects.
            LoadExpandedGroupNodes();
            SetSelectedSort();
        }


        #endregion

        /// <summary>
        /// Groups expanded before a refresh, matched back to the rebuilt nodes by Text rather than
        /// by reference.
        /// </summary>
        private readonly List<TreenodeGroupsViewModel> _expandedGroupnodeList = new List<TreenodeGroupsViewModel>();

        private SavedViewViewModel _savedSortViewModel;


        /// <summary>
        /// Label of the sort to select after loading, compared with each node's Text.
        /// </summary>
        public string CurrentSortOrderName { get; set; }

        public override void Refresh()
        {
            // The flag makes the next UiThreadBegin reload the sorts, and expansion must be saved
            // before LoadData rebuilds the top-level nodes.
            RefreshListFromDb = true;
            SaveExpandedGroupNodes();
            LoadData();
        }

        private void SetSelectedSort()
        {
            // With duplicate labels only the first matching flattened node is selected.
            _savedSortViewModel = TempFlattenedNodes.Where(item => item.Text == CurrentSortOrderName).FirstOrDefault();
            if (_savedSortViewModel != null)
            {
                _savedSortViewModel.IsSelected = true;
            }
            else
            {
                // With no match, any existing selection is cleared, and for a new view the dialog
                // is told that no sort is chosen.
                if (SavedViewViewModel.SelectedItem != null)
                {
                    SavedViewViewModel.SelectedItem.IsSelected = false;
                }

                if (ViewDialogViewModel.Instance.IsNew)
                {
                    ViewDialogViewModel.Instance.OnSortChanged(null);
                }
            }
        }

        private void SaveExpandedGroupNodes()
        {
            _expandedGroupnodeList.Clear();

            // The explicit cast requires every top-level node to be a group node; any other type
            // throws InvalidCastException.
            foreach (TreenodeGroupsViewModel item in ToplevelNodes)
            {
                if (item.IsExpanded)
                {
                    _expandedGroupnodeList.Add(item);
                }
            }
        }

        private void LoadExpandedGroupNodes()
        {
            foreach (var item in _expandedGroupnodeList)
            {
                // if one of the groupnodes is not found I'd still like to check all others so I am using foreach instead of first
                var result = ToplevelList.FirstOrDefault(x => x.Text == item.Text);

                if (result != null)
                {
                    result.IsExpanded = true;
                }
            }
        }
    }
}
