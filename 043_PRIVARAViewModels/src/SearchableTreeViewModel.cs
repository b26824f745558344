/*
 * Base for a searchable tree of group nodes (TNonLeaf) that hold leaf nodes (TLeaf), with an
 * optional flat list of all leaves. LoadData builds new nodes from SourceData on a
 * BackgroundWorker thread, through subclass AddingNew handlers that read GroupSrcData and
 * NodeSrcData. When the worker completes, the new nodes are swapped into ToplevelList and the
 * filters are attached. SearchText drives LeafFilter on the tree view or FlatFilter on the flat
 * view, and group names that match are collected so their children pass as well. Expansion state
 * flows down through IsTreeExpanded and back up through GroupNodeExpansionChanged.
 */
namespace PRIVARA.ViewModels
{
	#region References

	using System;
	using PRIVARA.PhdSql.CaseList;
	using PRIVARA.Common;
	using PRIVARA.Constants;
	using PRIVARA.Core;
	using PRIVARA.Core.Extensions;
	using PRIVARA.EventManager;
	using PRIVARA.PhaseConfig.Matching;
	using PRIVARA.PhdSql;
	using PRIVARA.PhdSql.Tables.Users;
	using PRIVARA.PhdSql.ScenarioManager;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Data;
	using System.Windows.Input;
	using PRIVARA.ViewModels.Interfaces;

	#endregion

	/// <summary>
	/// With the new() constraints, BindingList.AddNew can fall back to a parameterless constructor
	/// when a subclass AddingNew handler leaves NewObject unset.
	/// </summary>
	public abstract class SearchableTreeViewModel<TNonLeaf, TLeaf>: PhdBaseViewModel, ITreenodeGroupParent
		where TNonLeaf : TreenodeGroupsViewModel, new() where TLeaf : TreenodeViewModel, new()
	{
		#region Fields

		private IList<TreenodeGroupsViewModel> _topLevelNodes1;
		private ListCollectionView _flattenedNodes;
		private object _selectedNode;
		private bool _isTreeExpanded;
		private bool _flattenSearch;
		private bool _inSearchMode;
		private string _searchText;
		private bool _isExpanding;
		private List<TNonLeaf> _matchedTags = new List<TNonLeaf>();
		#endregion

		#region Properties

		private IList<TNonLeaf> _tempCatAndMetaNodes;
		protected Dictionary<object, List<object>> SourceData;
		protected IList<TreenodeGroupsViewModel> TempTopLevelNodes;
		public IList<TLeaf> TempFlattenedNodes;
		#endregion

		protected SearchableTreeViewModel()
		{
			RefreshCmd = new DelegateCommand(Refresh);
			// Clear search is enabled only while InSearchMode is true.
			ClearSearchCmd = new DelegateCommand(ClearSearch, CanClearSearch);
		}

		#region Public Fields

		public ICommand ClearSearchCmd { get; private set; }

		public ICommand RefreshCmd { get; private set; }
		#endregion

		public IList<TreenodeGroupsViewModel> ToplevelList
		{
			get { return _topLevelNodes1; }
			set
			{
				// Assigning the same list is ignored; a new list also raises ToplevelNodes,
				// because that view is derived from this list.
				if (_topLevelNodes1 == value) return;
				_topLevelNodes1 = value;
				OnPropertyChanged("ToplevelList");
				OnPropertyChanged("ToplevelNodes");
			}
		}

		public ListCollectionView ToplevelNodes
		{
			get
			{
				// WPF keeps one default view per collection, so repeated reads return the same
				// view and the filter set on it persists until the list is replaced.
				return
					(ListCollectionView)
						CollectionViewSource.GetDefaultView(_topLevelNodes1);
			}
		}

		public ListCollectionView FlattenedNodes
		{
			get { return _flattenedNodes; }

			set
			{
				_flattenedNodes = value;
				OnPropertyChanged("FlattenedNodes");
			}
		}

		public object SelectedNode
		{
			get { return _selectedNode; }
			set
			{
				if (_selectedNode == value)
					return;
				_selectedNode = value;

				OnPropertyChanged("SelectedNode");
			}
		}

		public bool IsTreeExpanded
		{
			get { return _isTreeExpanded; }
			set
			{
				_isTreeExpanded =
					value;
				// SetIsExpanded runs even when the value is unchanged, so the value is pushed to
				// the top-level nodes again.
				SetIsExpanded();
				OnPropertyChanged("IsTreeExpanded");
			}
		}

		public bool FlattenSearch
		{
			get { return _flattenSearch; }
			set
			{
				_flattenSearch = value;

				OnPropertyChanged("FlattenSearch");
			}
		}

		public bool InSearchMode
		{
			get { return _inSearchMode; }
			set
			{
				_inSearchMode = value;
				OnPropertyChanged("InSearchMode");
			}
		}

		public string SearchText
		{
			get { return _searchText ?? string.Empty; }
			set
			{
				// Search mode is cleared and the old group matches are dropped first, so a blank
				// value ends search mode and every node passes the filters.
				InSearchMode = false;

				_searchText = value;
				_matchedTags.Clear();

				if (string.IsNullOrWhiteSpace(_searchText))
				{
					// Both views are refreshed here, so whichever one is shown drops its
					// filtering.
					if (FlattenedNodes != null)
						FlattenedNodes.Refresh();
					ToplevelNodes?.Refresh();
				}
				else
				{
					// Non-blank text always has a positive length, so this turns search mode on.
					InSearchMode = _searchText.Length > 0;
					// Read once: it is null before the first load and while a reload replaces it.
					var groupNodes = _tempCatAndMetaNodes;
					// For search "ta", a group named "Taxes" is collected because "TAXES" contains
					// "TA".
					if (InSearchMode && groupNodes != null)
					{
						//Collect matched group nodes so their child nodes are shown as matches too
						_matchedTags = groupNodes.Where(catMetaItem => catMetaItem.Text.ToUpper().Contains(_searchText.ToUpper())).ToList();
					}
					// Only the view in use is refreshed; its filter rereads SearchText and
					// _matchedTags.
					if (FlattenSearch)
						FlattenedNodes?.Refresh();
					else
						ToplevelNodes?.Refresh();
				}
				OnPropertyChanged("SearchText");
			}
		}

		public bool RefreshListFromDb { get; set; }

		public bool RecurseResetRequested { get; set; }
		#region Methods

		private void ClearSearch()
		{
			// Goes through the SearchText setter, so search mode ends and both views refresh.
			SearchText = string.Empty;
		}

		private bool CanClearSearch()
		{
			return InSearchMode;
		}

		internal void SetIsExpanded()
		{
			// The flag stops a re-entrant call from walking the nodes again while this loop runs.
			if (_isExpanding)
				return;
			_isExpanding = true;
			// Enumerating the view yields only the top-level nodes that pass the current filter,
			// so hidden groups keep their expansion state; each group also suppresses its own
			// expansion callback.
			foreach (TreenodeGroupsViewModel ch in ToplevelNodes)
				ch.SetIsExpanded(_isTreeExpanded);

			_isExpanding = false;
		}

		public void GroupNodeExpansionChanged()
		{
			if (ToplevelNodes == null)
			{
				// With no view to count, the tree is reported as expanded.
				_isTreeExpanded = true;
				OnPropertyChanged("IsTreeExpanded");
				return;
			}

			// The backing field is set directly, so the count does not trigger SetIsExpanded; e.g.
			// 3 of 3 expanded gives true, 0 of 3 gives false, and 1 of 3 keeps the previous value.
			var expandedNodeCount = _topLevelNodes1.Sum(x => x.IsExpanded ? 1 : 0);
			if (expandedNodeCount == _topLevelNodes1.Count)
				_isTreeExpanded = true;
			if (expandedNodeCount == 0)
				_isTreeExpanded = false;
			OnPropertyChanged("IsTreeExpanded");
		}

		private BindingList<TNonLeaf> LoadDataWorkerThreadCreateGroupNodes()
		{
			var ret = new BindingList<TNonLeaf>();
			// The subclass handler builds each group from GroupSrcData.
			ret.AddingNew += OnAddingNewTreenodeGroup;

			foreach (var d in SourceData)
			{
				// GroupSrcData holds the current SourceData entry, a key with its list, only while
				// AddNew raises AddingNew; it is reset afterwards, so it is null outside group
				// creation.
				GroupSrcData = d;
				ret.AddNew();
				GroupSrcData = null;
			}
			ret.AddingNew -= OnAddingNewTreenodeGroup;
			return ret;
		}

		protected ObservableCollection<TreenodeViewModel> LoadDataWorkerThreadCreateTreeNodes(TNonLeaf parentNode, IList<object> srcList)
		{
			var childrenNodes = new ObservableCollection<TreenodeViewModel>();
			var childList = new BindingList<TLeaf>();
			childList.AddingNew += OnAddingNewTreenode;

			foreach (var srcListItem in srcList)
			{
				// NodeSrcData pairs the parent group with the current source item for the subclass
				// handler and is null outside this call.
				NodeSrcData = new KeyValuePair<TNonLeaf, object>(parentNode, srcListItem);
				childList.AddNew();
				NodeSrcData = null;
			}

			// IsUsed is set after all children exist, and the children keep the order of the
			// source list.
			foreach (var node in childList)
			{
				node.IsUsed = ViewManager.IsUsed(node);
				childrenNodes.Add(node);
			}
			childList.AddingNew -= OnAddingNewTreenode;
			return childrenNodes;
		}

		private ObservableCollection<TLeaf> LoadDataWorkerThreadCreateFlattenedNodeList()
		{
			// Collects every group's children into one unparented list for the flat view; the list
			// holds the same leaf objects the groups hold.
			var ret = new ObservableCollection<TLeaf>();
			foreach (var catMetaNode in _tempCatAndMetaNodes)
				foreach (var chapNode in catMetaNode.Children)
					ret.Add(chapNode as TLeaf);

			return ret;
		}

		private void LoadDataWorkerThread()
		{
			OnWorkerThreadBegin();
			// The previous load's nodes are disposed before the new ones replace them, unless the UI
			// still shows them through ToplevelList; LoadDataUiThreadAfter disposes those.
			var shown = ToplevelList != null && _tempCatAndMetaNodes != null && _tempCatAndMetaNodes.Any(x => ToplevelList.Contains(x));
			if (TempFlattenedNodes != null)
			{
				if (!shown)
					TempFlattenedNodes.ForEach(x => x.Dispose());
				TempFlattenedNodes = null;
			}
			if (_tempCatAndMetaNodes != null)
			{
				if (!shown)
					_tempCatAndMetaNodes.ForEach(x => x.Dispose());
				_tempCatAndMetaNodes = null;
			}
			//1) create all the category nodes
			_tempCatAndMetaNodes = LoadDataWorkerThreadCreateGroupNodes();
			//2) create a flat (not parented) list of all other nodes
			var dummyNonParentedList = LoadDataWorkerThreadCreateFlattenedNodeList();
			TempFlattenedNodes = dummyNonParentedList;
			// Every new group starts expanded and is appended to the list created by
			// LoadDataWorkerThreadInit, which later becomes ToplevelList.
			foreach (var node in _tempCatAndMetaNodes)
			{
				node.IsExpanded = true;
				TempTopLevelNodes.Add(node);
			}
			OnWorkerThreadEnd();
		}

		private void LoadDataWorkerThreadInit()
		{
			// After a completed load, TempTopLevelNodes is the same list as ToplevelList, so this
			// disposes only a list that never reached the UI, such as one from a failed load.
			if (TempTopLevelNodes != null && TempTopLevelNodes != ToplevelList)
			{
				// Runs on the worker thread, so the list the UI still shows through ToplevelList
				// is left for LoadDataUiThreadAfter to dispose when it swaps it.
				TempTopLevelNodes.ForEach(x => x.Dispose());
			}
			TempTopLevelNodes = new List<TreenodeGroupsViewModel>();
		}

		private void LoadDataUiThreadAfter()
		{
			// Runs on completion of the worker: the displayed groups are disposed and the list is
			// cleared before the worker's list takes its place.
			var old = ToplevelList;
			old?.ForEach(t => t.Dispose());
			ToplevelList?.Clear();
			ToplevelList = TempTopLevelNodes;

			if (FlattenSearch == false)
			{
				// A requested reset collapses the tree and clears the search once, and then the
				// flag is cleared.
				if (RecurseResetRequested)
				{
					RecurseResetRequested = false;
					IsTreeExpanded = false;
					ClearSearch();
					InSearchMode = false;
				}
				// The view is refreshed and then given LeafFilter; top-level groups attach the
				// same filter to their children views as they are evaluated.
				ToplevelNodes.Refresh();
				ToplevelNodes.Filter = LeafFilter;
			}
			else
			{
				// Flat mode uses the default view of the new leaf list; the filter is removed
				// during the reset so clearing the search refreshes the view unfiltered, and
				// FlatFilter is attached afterwards.
				FlattenedNodes = (ListCollectionView)CollectionViewSource.GetDefaultView(TempFlattenedNodes);
				FlattenedNodes.Filter = null;
				if (RecurseResetRequested)
				{
					RecurseResetRequested = false;
					IsTreeExpanded = false;
					ClearSearch();
					InSearchMode = false;
				}
				FlattenedNodes.Filter = FlatFilter;
			}
			UiThreadAfter();
		}

		bool FlatFilter(object x3)
		{
			// A blank search shows every leaf.
			if (string.IsNullOrWhiteSpace(SearchText))
				return true;

			var tn = x3 as TreenodeViewModel;
			if (tn.Text.ToUpper().Contains(SearchText.ToUpper()))
				return true;

			// Otherwise the leaf passes when any matched group has a child with exactly the same
			// Text, so a leaf with that text in another group passes too; e.g. search "tax" keeps
			// leaf "Rate" under group "Taxes".
			return _matchedTags.Select(tag => tag.Children.Where(tagItem => tn.Text == tagItem.Text).FirstOrDefault()).FirstOrDefault(matchedTagOrNull => matchedTagOrNull != null) != null;
		}

		bool LeafFilter(object leaf)
		{
			// showNode starts true when there is no search, but a top-level group still reattaches
			// and refreshes its children filter below.
			var showNode = string.IsNullOrEmpty(SearchText);
			if (leaf is TreenodeGroupsViewModel)
			{
				var tn = leaf as TreenodeGroupsViewModel;
				// Only top-level groups push the filter into their children view, so each group's
				// children are filtered again whenever the group itself is filtered.
				if (tn.Parent == null)
				{
					tn.ChildrenView.Filter = LeafFilter;
					tn.ChildrenView.Refresh();
				}
				// A group shows when its own name matches, when it shares a name with a child of a
				// matched group, or when any child name matches; e.g. search "ab" keeps group
				// "Xyz" with child "Cab", while its sibling "Def" is filtered out of ChildrenView.
				if (!showNode)
					showNode = tn.Text.ToUpper().Contains(SearchText.ToUpper());
				if (!showNode)
					showNode = _matchedTags.Select(tag => tag.Children.Where(tagItem => tn.Text == tagItem.Text).FirstOrDefault()).FirstOrDefault(matchedTagOrNull => matchedTagOrNull != null) != null;
				if (!showNode)
					showNode = tn.Children.Any(ch => ch.Text.ToUpper().Contains(SearchText.ToUpper()));
				return showNode;
			}

			//If it's a leaf, just look at its name
			if (!showNode && leaf is TreenodeViewModel)
			{
				// Leaves match on their own name or on being named like a child of a matched
				// group.
				var tn1 = leaf as TreenodeViewModel;
				showNode = tn1.Text.ToUpper().Contains(SearchText.ToUpper());
				if (!showNode)
					showNode = _matchedTags.Select(tag => tag.Children.Where(tagItem => tn1.Text == tagItem.Text).FirstOrDefault()).FirstOrDefault(matchedTagOrNull => matchedTagOrNull != null) != null;
			}

			return showNode;
		}
		#endregion

		#region Upper and mid-level calls to the subclasses

		/// <summary>
		/// In a subclass, this is used to update value such as the count of Favorites in the case of the Tools pane
		/// </summary>
		protected virtual void UiThreadBegin()
		{
		}

		/// <summary>
		/// In a subclass, this is used to update value such as the count of Favorites in the case of the Tools pane
		/// </summary>
		protected virtual void UiThreadAfter()
		{
		}

		protected object GroupSrcData { get; private set; }

		protected object MetaGroupSrcData { get; private set; }

		protected object NodeSrcData { get; private set; }

		protected void LaunchBackgroundThread()
		{
			// Each load uses a new BackgroundWorker; LoadBackgroundCompleted is raised through the
			// synchronization context captured when RunWorkerAsync is called, which on the UI
			// thread means the UI thread.
			var bw = new BackgroundWorker();
			bw.DoWork += LoadBackground;
			bw.RunWorkerCompleted += LoadBackgroundCompleted;
			bw.RunWorkerAsync();
		}

		protected bool ReloadPending { get; private set; }

		public bool IsLoading { get; private set; }

		public void LoadData()
		{
			// Calls made during a load only set ReloadPending, so any number of them produce a
			// single follow-up load.
			if (IsLoading)
			{
				ReloadPending = true;
				return;
			}
			ReloadPending = false;
			IsLoading = true;
			LaunchBackgroundThread();
		}

		private void LoadBackgroundCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// On error the new nodes are not swapped in, and the previous tree stays shown.
			if (e.Error == null)
				LoadDataUiThreadAfter();
			// IsLoading is cleared before the pending check, so the follow-up LoadData starts a
			// worker instead of just marking another reload.
			IsLoading = false;
			if (ReloadPending)
				LoadData();
			// The failure is logged after any pending reload has been started.
			if (e.Error != null)
				LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "SearchableTreeViewModel.LoadBackgroundCompleted", 0, "LoadFailed - " + e.Error.ExceptionInfo());
		}

		private void LoadBackground(object sender, DoWorkEventArgs e)
		{
			// Init runs first so that TempTopLevelNodes exists before the worker appends groups to
			// it.
			LoadDataWorkerThreadInit();
			LoadDataWorkerThread();
		}

		#endregion

		#region ITreenodeGroupParent members

		public abstract void Refresh();
		protected abstract void OnWorkerThreadBegin();
		protected abstract void OnWorkerThreadEnd();
		protected abstract void OnAddingNewTreenodeGroup(object sender, AddingNewEventArgs e);
		protected abstract void OnAddingNewTreenode(object sender, AddingNewEventArgs e);

		#endregion
	}

}
