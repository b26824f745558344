/*
 * A WPF control that shows one ItemsSource two ways: as a tree view, or as a flat list box
 * filtered by SearchText. OnApplyTemplate finds the four named template parts and wires their
 * events. UpdateDataSource runs when ItemsSource changes or when the control loads. It resets to
 * tree mode, builds a flat collection of the root items plus their direct children, and takes a
 * snapshot of the realized root containers. A non-empty SearchText applies a filter to the flat
 * view and swaps which part is visible. A toggle button expands or collapses every root at once,
 * and class-wide expand and collapse handlers keep that button in step without re-triggering it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Controls.SearchTreeControl
{
    /// <summary>
    /// The control template must supply all four named parts with these types; OnApplyTemplate
    /// throws if any one is missing or of another type.
    /// </summary>
    [TemplatePart(Name=PartExpandToggleButtonName, Type=typeof(ToggleButton))]
    [TemplatePart(Name=PartFilterTextBoxName, Type=typeof(FilterTextBox))]
    [TemplatePart(Name=PartTreeViewName, Type=typeof(TreeView))]
    [TemplatePart(Name=PartFlatViewName, Type=typeof(ListBox))]
    public class SearchTreeControl : Control
    {
        #region Constructor
        /// <summary>
        /// Class handlers fire for every TreeViewItem in the application, not only those inside
        /// this control, so each handler first finds the owning SearchTreeControl among the item's
        /// ancestors.
        /// </summary>
        static SearchTreeControl()
        {
            System.Windows.EventManager.RegisterClassHandler(typeof(TreeViewItem), TreeViewItem.ExpandedEvent, new RoutedEventHandler(OnTreeViewItemExpanded));
            System.Windows.EventManager.RegisterClassHandler(typeof(TreeViewItem), TreeViewItem.CollapsedEvent, new RoutedEventHandler(OnTreeViewItemCollapsed));
        }

        /// <summary>
        /// Only the Loaded handler and the expanded-item list are set up here; template parts stay
        /// null until OnApplyTemplate runs.
        /// </summary>
        public SearchTreeControl()
        {
            Loaded += SearchTreeControlLoaded;
            _expandedItems = new List<TreeViewItem>();
        }

        /// <summary>
        /// Removes the Loaded handler and the template-part handlers; the static class handlers
        /// registered for TreeViewItem stay in place.
        /// </summary>
        public void Dispose()
        {
            DetachEvents();
        }
        #endregion



        #region Dependency Properties
        /// <summary>
        /// Every change rebuilds both views through UpdateDataSource, which does nothing before the
        /// template parts exist; the Loaded handler covers a source that was assigned earlier.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
                "ItemsSource",
                typeof(IList),
                typeof(SearchTreeControl),
                new PropertyMetadata(null, OnItemsSourceChanged));

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var searchTreeControl = d as SearchTreeControl;

            if (searchTreeControl == null)
            {
                return;
            }

            searchTreeControl.UpdateDataSource();
        }

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Optional matching rule for the flat view; when null, FilterExpression falls back to a
        /// substring test on each item's ToString text.
        /// </summary>
        public static readonly DependencyProperty SearchStrategyProperty =
            DependencyProperty.Register(
                "SearchStrategy",
                typeof(ISearchStrategy),
                typeof(SearchTreeControl));

        public ISearchStrategy SearchStrategy
        {
            get { return (ISearchStrategy)GetValue(SearchStrategyProperty); }
            set { SetValue(SearchStrategyProperty, value); }
        }

        /// <summary>
        /// Any change switches between tree mode (empty or null text) and filtered flat-list mode
        /// (any other text).
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register(
                "SearchText",
                typeof(string),
                typeof(SearchTreeControl),
                new PropertyMetadata(string.Empty, OnSearchTextChanged));

        private static void OnSearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var searchTreeControl = d as SearchTreeControl;

            if (searchTreeControl == null)
            {
                return;
            }

            searchTreeControl.UpdateSearchMode(e.NewValue);
        }

        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        /// <summary>
        /// Serves two roles: the tree's item template, and, through the path of its ItemsSource
        /// binding, the name of the child-collection property that GenerateFlatView reads.
        /// </summary>
        public static readonly DependencyProperty TreeViewItemTemplateProperty =
            DependencyProperty.Register(
                "TreeViewItemTemplate",
                typeof(HierarchicalDataTemplate),
                typeof(SearchTreeControl),
                new PropertyMetadata(null, OnTreeViewItemTemplateChanged));

        private static void OnTreeViewItemTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var searchTreeControl = d as SearchTreeControl;

            if (searchTreeControl == null)
            {
                return;
            }

            // Before the template is applied there is no tree to update, and the new template
            // isn't pushed to the part later in this code.
            if (searchTreeControl._treeViewPart == null)
            {
                return;
            }

            // The flat view isn't regenerated here, so a new child path takes effect only at the
            // next UpdateDataSource or ForcedRefresh.
            searchTreeControl._treeViewPart.ItemTemplate = e.NewValue as DataTemplate;
        }

        public HierarchicalDataTemplate TreeViewItemTemplate
        {
            get { return (HierarchicalDataTemplate)GetValue(TreeViewItemTemplateProperty); }
            set { SetValue(TreeViewItemTemplateProperty, value); }
        }

        /// <summary>
        /// Item template for the flat search list; it is applied only when the list part already
        /// exists.
        /// </summary>
        public static readonly DependencyProperty SearchViewItemTemplateProperty =
            DependencyProperty.Register(
                "SearchViewItemTemplate",
                typeof(DataTemplate),
                typeof(SearchTreeControl),
                new PropertyMetadata(null, OnSearchViewItemTemplateChanged));

        private static void OnSearchViewItemTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var searchTreeControl = d as SearchTreeControl;

            if (searchTreeControl == null)
            {
                return;
            }

            if (searchTreeControl._listBoxPart == null)
            {
                return;
            }

            searchTreeControl._listBoxPart.ItemTemplate = e.NewValue as DataTemplate;
        }

        public DataTemplate SearchViewItemTemplate
        {
            get { return (DataTemplate)GetValue(SearchViewItemTemplateProperty); }
            set { SetValue(SearchViewItemTemplateProperty, value); }
        }

        /// <summary>
        /// Rebuilds the flat list on demand. WPF invokes the callback only when the value actually
        /// changes, so another refresh needs the property set back to false and then to true again.
        /// </summary>
        public static readonly DependencyProperty ForcedRefreshProperty =
            DependencyProperty.Register(
                "ForcedRefresh",
                typeof(bool),
                typeof(SearchTreeControl),
                new PropertyMetadata(false, OnForcedRefreshChanged));

        private static void OnForcedRefreshChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var searchTreeControl = d as SearchTreeControl;

            if (searchTreeControl == null)
            {
                return;
            }

            // Resetting the property to false is only a re-arm step and does no work.
            if ((bool)e.NewValue == false) return;

            searchTreeControl.ConfigureListBox();
        }

        public bool ForcedRefresh
        {
            get { return (bool)GetValue(ForcedRefreshProperty); }
            set { SetValue(ForcedRefreshProperty, value); }
        }

        public static readonly DependencyProperty TreeViewStyleSelectorProperty =
            DependencyProperty.Register(
                "TreeViewStyleSelector",
                typeof(StyleSelector),
                typeof(SearchTreeControl),
                new PropertyMetadata(null));

        public StyleSelector TreeViewStyleSelector
        {
            get { return (StyleSelector)GetValue(TreeViewStyleSelectorProperty); }
            set { SetValue(TreeViewStyleSelectorProperty, value); }
        }

        /// <summary>
        /// Called from both views on double-click, with the clicked item's DataContext as the
        /// parameter and only after CanExecute returns true.
        /// </summary>
        public static readonly DependencyProperty DoubleClickCommandProperty =
            DependencyProperty.Register(
                "DoubleClickCommand",
                typeof(ICommand),
                typeof(SearchTreeControl),
                new PropertyMetadata(null));

        public ICommand DoubleClickCommand
        {
            get { return (ICommand)GetValue(DoubleClickCommandProperty); }
            set { SetValue(DoubleClickCommandProperty, value); }
        }

        public static readonly DependencyProperty ListOrTreeIsEnabledProperty =
            DependencyProperty.Register(
                "ListOrTreeIsEnabled",
                typeof(bool),
                typeof(SearchTreeControl),
                new PropertyMetadata(true));

        public bool ListOrTreeIsEnabled
        {
            get { return (bool)GetValue(ListOrTreeIsEnabledProperty); }
            set { SetValue(ListOrTreeIsEnabledProperty, value); }
        }

        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
            DependencyProperty.Register(
                "HorizontalScrollBarVisibility",
                typeof(ScrollBarVisibility),
                typeof(SearchTreeControl),
                new PropertyMetadata(ScrollBarVisibility.Auto));

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
            DependencyProperty.Register(
                "VerticalScrollBarVisibility",
                typeof(ScrollBarVisibility),
                typeof(SearchTreeControl),
                new PropertyMetadata(ScrollBarVisibility.Auto));

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.Register(
                "WatermarkText",
                typeof(string),
                typeof(SearchTreeControl),
                new PropertyMetadata(string.Empty));

        public string WatermarkText
        {
            get { return (string)GetValue(WatermarkTextProperty); }
            set { SetValue(WatermarkTextProperty, value); }
        }
        #endregion



        #region Method Overrides
        /// <summary>
        /// Parts are looked up in a fixed order, and the first one missing stops the process with
        /// an exception. Event wiring happens only after all four are found, so RegisterEvents can
        /// dereference each part.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _toggleButtonPart = Template.FindName(PartExpandToggleButtonName, this) as ToggleButton;

            if (_toggleButtonPart == null)
            {
                throw new Exception(string.Format(PartNotFoundError, PartExpandToggleButtonName));
            }

            _filterTextBoxPart = Template.FindName(PartFilterTextBoxName, this) as FilterTextBox;

            if (_filterTextBoxPart == null)
            {
                throw new Exception(string.Format(PartNotFoundError, PartFilterTextBoxName));
            }

            _treeViewPart = Template.FindName(PartTreeViewName, this) as TreeView;

            if (_treeViewPart == null)
            {
                throw new Exception(string.Format(PartNotFoundError, PartTreeViewName));
            }

            _listBoxPart = Template.FindName(PartFlatViewName, this) as ListBox;

            if (_listBoxPart == null)
            {
                throw new Exception(string.Format(PartNotFoundError, PartFlatViewName));
            }

            RegisterEvents();
        }
        #endregion



        #region Event Handlers
        /// <summary>
        /// Runs on every Loaded event, by which point the template parts usually exist, so a source
        /// set before the template was applied still gets displayed.
        /// </summary>
        private void SearchTreeControlLoaded(object sender, RoutedEventArgs e)
        {
            if (ItemsSource == null) return;

            UpdateDataSource();
        }

        /// <summary>
        /// Tracks expanded root containers and checks the toggle once all of them are open. For
        /// example, with three root items, expanding each one adds it to the list; after the third,
        /// the count is 3, which equals ItemsSource.Count, so the toggle becomes checked.
        /// </summary>
        private static void OnTreeViewItemExpanded(object sender, RoutedEventArgs e)
        {
            var treeViewItem = sender as TreeViewItem;

            if (treeViewItem == null)
            {
                return;
            }

            var searchTreeControl = treeViewItem.GetAncestorByType<SearchTreeControl>();

            if (searchTreeControl == null)
            {
                return;
            }

            // Only containers whose DataContext is a root item of ItemsSource count; nested items
            // are ignored, so the count can be compared with ItemsSource.Count.
            if (searchTreeControl.ItemsSource == null || !searchTreeControl.ItemsSource.Contains(treeViewItem.DataContext))
            {
                return;
            }

            // The duplicate guard keeps the count from passing the number of roots when the same
            // container raises Expanded more than once.
            if (!searchTreeControl._expandedItems.Contains(treeViewItem))
            {
                searchTreeControl._expandedItems.Add(treeViewItem);
            }

            if (searchTreeControl._expandedItems.Count != searchTreeControl.ItemsSource.Count)
            {
                return;
            }

            if (searchTreeControl._toggleButtonPart == null)
            {
                return;
            }

            // The flag tells ToggleButtonPartChecked to ignore this programmatic change, so
            // syncing the button doesn't expand every root again.
            searchTreeControl._updatingToggleCheck = true;
            searchTreeControl._toggleButtonPart.IsChecked = true;
            searchTreeControl._updatingToggleCheck = false;
        }

        /// <summary>
        /// The mirror of OnTreeViewItemExpanded: it removes the collapsed root container and
        /// unchecks the toggle only once no tracked root stays expanded.
        /// </summary>
        private static void OnTreeViewItemCollapsed(object sender, RoutedEventArgs e)
        {
            var treeViewItem = sender as TreeViewItem;

            if (treeViewItem == null)
            {
                return;
            }

            var searchTreeControl = treeViewItem.GetAncestorByType<SearchTreeControl>();

            if (searchTreeControl == null)
            {
                return;
            }

            if (searchTreeControl.ItemsSource == null || !searchTreeControl.ItemsSource.Contains(treeViewItem.DataContext))
            {
                return;
            }

            if (searchTreeControl._expandedItems.Contains(treeViewItem))
            {
                searchTreeControl._expandedItems.Remove(treeViewItem);
            }

            if (searchTreeControl._expandedItems.Count != 0)
            {
                return;
            }

            if (searchTreeControl._toggleButtonPart == null)
            {
                return;
            }

            searchTreeControl._updatingToggleCheck = true;
            searchTreeControl._toggleButtonPart.IsChecked = false;
            searchTreeControl._updatingToggleCheck = false;
        }

        /// <summary>
        /// A user check expands every snapshotted root container; changes made by the sync handlers
        /// are skipped through _updatingToggleCheck.
        /// </summary>
        private void ToggleButtonPartChecked(object sender, RoutedEventArgs e)
        {
            if (_updatingToggleCheck) return;

            UpdateExpansion(true);
        }

        private void ToggleButtonPartUnchecked(object sender, RoutedEventArgs e)
        {
            if (_updatingToggleCheck) return;

            UpdateExpansion(false);
        }

        /// <summary>
        /// Resolves the clicked element to its enclosing ListBoxItem through the ancestor helper,
        /// so clicks that the helper can't map to an item do nothing.
        /// </summary>
        private void OnListBoxMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var listBoxItem = ((DependencyObject)e.OriginalSource).GetAncestorByType<ListBoxItem, TreeView>();

            if (listBoxItem == null)
            {
                return;
            }

            ExecuteDoubleClickCommand(listBoxItem.DataContext);
        }

        /// <summary>
        /// Same as the list-box handler, but it resolves to the TreeViewItem that contains the
        /// clicked element.
        /// </summary>
        private void OnTreeViewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var treeViewItem = ((DependencyObject)e.OriginalSource).GetAncestorByType<TreeViewItem, TreeView>();

            if (treeViewItem == null)
            {
                return;
            }

            ExecuteDoubleClickCommand(treeViewItem.DataContext);
        }
        #endregion

        #region Private Helpers
        /// <summary>
        /// Called only from OnApplyTemplate, after every part has been checked as non-null.
        /// </summary>
        private void RegisterEvents()
        {
            _toggleButtonPart.Checked += ToggleButtonPartChecked;
            _toggleButtonPart.Unchecked += ToggleButtonPartUnchecked;
            _treeViewPart.MouseDoubleClick += OnTreeViewMouseDoubleClick;
            _listBoxPart.MouseDoubleClick += OnListBoxMouseDoubleClick;
        }

        /// <summary>
        /// Dereferences all three parts, so it relies on OnApplyTemplate having already run.
        /// </summary>
        private void DetachEvents()
        {
            Loaded -= SearchTreeControlLoaded;
            _toggleButtonPart.Checked -= ToggleButtonPartChecked;
            _toggleButtonPart.Unchecked -= ToggleButtonPartUnchecked;
            _treeViewPart.MouseDoubleClick -= OnTreeViewMouseDoubleClick;
            _listBoxPart.MouseDoubleClick -= OnListBoxMouseDoubleClick;
        }

        /// <summary>
        /// Order matters here. Tracked expansions are cleared because they refer to containers of
        /// the old source. The control is forced back to tree mode, the tree gets the new source,
        /// and then the flat view is rebuilt. The current SearchText isn't reapplied here; the new
        /// flat view carries no filter until SearchText changes again.
        /// </summary>
        private void UpdateDataSource()
        {
            if (_listBoxPart == null || _treeViewPart == null)
            {
                return;
            }

            _expandedItems.Clear();
            _listBoxPart.Visibility = Visibility.Collapsed;
            _treeViewPart.Visibility = Visibility.Visible;
            _treeViewPart.ItemsSource = ItemsSource;
            ConfigureListBox();

            // Snapshots the root containers present right now; if none can be found, the previous
            // _treeItems list is kept.
            var treeViewItems = GetTreeViewItems();

            if (treeViewItems == null) return;

            _treeItems = new List<TreeViewItem>(treeViewItems);
        }

        /// <summary>
        /// Rebuilds the flat collection and hands it to the list box, even when GenerateFlatView
        /// returned early and left the previous view in place.
        /// </summary>
        private void ConfigureListBox()
        {
            if (_listBoxPart == null)
            {
                return;
            }

            GenerateFlatView();
            _listBoxPart.ItemsSource = _searchView;
        }

        /// <summary>
        /// Builds the flat list as each root followed by its direct children, skipping any child
        /// already present. For example, roots A(x,y) and B(y,z) give A, x, y, B, z. Only one level
        /// of children is included.
        /// </summary>
        private void GenerateFlatView()
        {
            if (TreeViewItemTemplate == null)
            {
                // Without a tree template there is no child path, so the list becomes an empty
                // view and any search shows nothing.
                _searchView = new ListCollectionView(new object[] { }) { Filter = null };
                return;
            }

            if (ItemsSource == null)
            {
                return;
            }

            // The child path comes only from a Binding set on the template's ItemsSource; any
            // other setup leaves _searchView as it was.
            var binding = TreeViewItemTemplate.ItemsSource as Binding;

            if (binding == null)
            {
                return;
            }

            var path = binding.Path.Path;
            var itemsList = new List<object>();
            PropertyInfo pInfo = null;

            foreach (var item in ItemsSource)
            {
                itemsList.Add(item);

                // The child property is looked up once on the first root's runtime type and then
                // reused for every later root.
                if (pInfo == null)
                {
                    pInfo = item.GetType().GetProperty(path);

                    // A missing or non-enumerable property ends the method without assigning
                    // _searchView, so the previous view stays in use.
                    if (pInfo == null)
                    {
                        return;
                    }

                    if (pInfo.PropertyType.GetInterface("IEnumerable") == null)
                    {
                        return;
                    }
                }

                // Roots whose child property value isn't enumerable contribute only themselves.
                if (!(pInfo.GetValue(item, null) is IEnumerable collection)) continue;
                foreach (var childItem in collection)
                {
                    // Contains uses Equals, so an item that appears under several roots is listed
                    // once.
                    if (!itemsList.Contains(childItem))
                    {
                        itemsList.Add(childItem);
                    }
                }
            }

            _searchView = new ListCollectionView(itemsList);
        }

        /// <summary>
        /// Both the search text and the item text are lowercased, which makes the default match
        /// case-insensitive; a custom strategy receives the already-lowercased filter. For example,
        /// "Ab" becomes "ab", which matches an item whose ToString is "CAB".
        /// </summary>
        private bool FilterExpression(object item)
        {
            var filter = SearchText == null ? string.Empty : SearchText.ToLower();

            return SearchStrategy == null ? item.ToString().ToLower().Contains(filter) : SearchStrategy.SearchExpression(filter, item);
        }


        /// <summary>
        /// Does nothing until a flat view exists, so text entered earlier has no effect until
        /// SearchText changes again after the view is built.
        /// </summary>
        private void UpdateSearchMode(object searchText)
        {
            if (_searchView == null || _listBoxPart == null || _treeViewPart == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(searchText as string))
            {
                // Clearing the filter restores the full flat list for the next search and shows
                // the tree again.
                _searchView.Filter = null;
                _listBoxPart.Visibility = Visibility.Collapsed;
                _treeViewPart.Visibility = Visibility.Visible;
                return;
            }

            // Assigning a new Filter makes the ListCollectionView re-evaluate every item with
            // FilterExpression.
            _searchView.Filter = FilterExpression;
            _treeViewPart.Visibility = Visibility.Collapsed;
            _listBoxPart.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Affects only the root containers captured by GetTreeViewItems; nested items keep their
        /// own expansion state.
        /// </summary>
        private void UpdateExpansion(bool expand)
        {
            if (_treeItems == null)
            {
                return;
            }

            foreach (var treeViewItem in _treeItems)
            {
                treeViewItem.IsExpanded = expand;
            }
        }

        /// <summary>
        /// Depends on the tree's template containing an element named "ParentPresenter" with a
        /// VirtualizingStackPanel below it; if either is missing the method returns null. It lists
        /// only the containers that are visual children of that panel when it is called.
        /// </summary>
        private IEnumerable<TreeViewItem> GetTreeViewItems()
        {
            var parentPresenter = _treeViewPart.Template.FindName("ParentPresenter", _treeViewPart) as UIElement;

            if (parentPresenter == null)
            {
                return null;
            }

            var virtualizingPanel = parentPresenter.GetVisualChild<VirtualizingStackPanel>();

            if (virtualizingPanel == null)
            {
                return null;
            }

            var items = new List<TreeViewItem>();
            var childCount = VisualTreeHelper.GetChildrenCount(virtualizingPanel);

            for (var i = 0; i < childCount; i++)
            {
                // A child that isn't a TreeViewItem is added as a null entry.
                items.Add(VisualTreeHelper.GetChild(virtualizingPanel, i) as TreeViewItem);
            }

            return items;
        }

        /// <summary>
        /// Silently skips the call when no command is bound or when the command refuses the
        /// parameter.
        /// </summary>
        private void ExecuteDoubleClickCommand(object parameter)
        {
            if (DoubleClickCommand == null)
            {
                return;
            }

            if (!DoubleClickCommand.CanExecute(parameter))
            {
                return;
            }

            DoubleClickCommand.Execute(parameter);
        }
        #endregion



        #region Constants
        /// <summary>
        /// These names must match the x:Name values in the control template and the TemplatePart
        /// attributes above.
        /// </summary>
        private const string PartExpandToggleButtonName = "PART_ExpandToggleButton";
        private const string PartFilterTextBoxName = "PART_FilterTextBox";
        private const string PartTreeViewName = "PART_TreeView";
        private const string PartFlatViewName = "PART_FlatView";
        private const string PartNotFoundError = "{0} was not found in the control template.";
        #endregion



        #region Private Fields
        /// <summary>
        /// Root containers that are currently expanded; its count is compared with
        /// ItemsSource.Count to set the toggle state, and it is cleared on every data-source
        /// rebuild.
        /// </summary>
        private readonly List<TreeViewItem> _expandedItems;
        /// <summary>
        /// Snapshot of the realized root containers, used by UpdateExpansion; it stays null until a
        /// snapshot succeeds.
        /// </summary>
        private List<TreeViewItem> _treeItems;
        private ToggleButton _toggleButtonPart;
        private FilterTextBox _filterTextBoxPart;
        private TreeView _treeViewPart;
        private ListBox _listBoxPart;
        /// <summary>
        /// Set true only while the sync handlers change IsChecked, so the Checked and Unchecked
        /// handlers can tell those changes from user clicks.
        /// </summary>
        private bool _updatingToggleCheck;
        /// <summary>
        /// The flat collection shared by GenerateFlatView, ConfigureListBox and UpdateSearchMode;
        /// its Filter is what switches the list between everything and the matches.
        /// </summary>
        private System.Windows.Data.ListCollectionView _searchView;
        #endregion
    }
}
