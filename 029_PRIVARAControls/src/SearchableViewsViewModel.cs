/*
 * Builds a lazily created singleton tree of the views in UserViewsViewModel.Instance.WorkList,
 * grouped by GroupLabel and ordered by label. Entries of SourceData arrive through GroupSrcData in
 * OnAddingNewTreenodeGroup, and each view arrives through NodeSrcData in OnAddingNewTreenode.
 * Selection flows both ways: SelectedView marks the matching node, and OnSortChanged passes a
 * chosen node's view on to UserViewsViewModel.Instance.SelectedItem.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Singleton tree of the user's saved views grouped by GroupLabel; choosing a view node opens
    /// that view.
    /// </summary>
    public class SearchableViewsViewModel : SearchableTreeViewModel<TreenodeGroupsViewModel, FormnodeViewModel>, ISearchableViewModel
    {
        private static SearchableViewsViewModel _instance;
        private UserViewsCl _selectedView;

        public static SearchableViewsViewModel Instance { get { return _instance ?? (_instance = new SearchableViewsViewModel()); } }

        private SearchableViewsViewModel()
        {
        }

        /// <summary>
        /// The view shown; its node is marked selected.
        /// </summary>
        public UserViewsCl SelectedView
        {
            get { return _selectedView; }
            set
            {
                _selectedView = value;
                // Every node of every group is visited, and a null group list or null Children
                // counts as empty. Matching is by object reference, so only the node holding this
                // exact view instance is marked, and a null value clears all of them.
                foreach (TreenodeViewModel node in (ToplevelList ?? new List<TreenodeGroupsViewModel>()).SelectMany(group => group.Children ?? new ObservableCollection<TreenodeViewModel>()))
                {
                    node.IsSelected = value != null && ReferenceEquals(node.Model, value);
                }
                OnPropertyChanged(nameof(SelectedView));
            }
        }

        /// <summary>
        /// Opens the view of the chosen node, unless it is the view already shown.
        /// </summary>
        public void OnSortChanged(FormnodeViewModel node)
        {
            // A null node, or one whose Model is not a view, is ignored, and the view already
            // selected is not assigned again.
            if (node?.Model is UserViewsCl view && !ReferenceEquals(view, UserViewsViewModel.Instance.SelectedItem))
            {
                UserViewsViewModel.Instance.SelectedItem = view;
            }
        }

        protected override void OnAddingNewTreenodeGroup(object sender, AddingNewEventArgs e)
        {
            var newGroup = (KeyValuePair<object, List<object>>)GroupSrcData;
            var group = new TreenodeGroupsViewModel { Id = newGroup.Key.GetHashCode(), Text = newGroup.Key as string, TreeParent = this };
            group.Children = LoadDataWorkerThreadCreateTreeNodes(group, newGroup.Value);
            e.NewObject = group;
        }

        protected override void OnAddingNewTreenode(object sender, AddingNewEventArgs e)
        {
            var newNode = (KeyValuePair<TreenodeGroupsViewModel, object>)NodeSrcData;
            var view = (UserViewsCl)newNode.Value;
            e.NewObject = new FormnodeViewModel
            {
                Id = view.Label.GetHashCode(),
                Text = view.Label,
                Model = view,
                Parent = newNode.Key,
                Children = new ObservableCollection<TreenodeViewModel>(),
            };
        }

        protected override void OnWorkerThreadBegin()
        {
            // Null views and views without a label are dropped here, which keeps Label.GetHashCode
            // in OnAddingNewTreenode from meeting a null label. Sorting before GroupBy leaves each
            // group's views in label order.
            SourceData = UserViewsViewModel.Instance.WorkList
                .Where(view => view != null && view.Label != null)
                .OrderBy(view => view.GroupLabel).ThenBy(view => view.Label)
                .GroupBy(view => view.GroupLabel)
                .ToDictionary(group => (object)group.Key, group => group.Cast<object>().ToList());
        }

        protected override void OnWorkerThreadEnd()
        {
        }

        public override void Refresh()
        {
            LoadData();
        }
    }
}
