// Stands in for the Infragistics WPF v21.2 DockManager library: panes, pane groups and their commands.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DockManager.Events;

[assembly: XmlnsDefinition("http://infragistics.com/DockManager", "Infragistics.Windows.DockManager")]

namespace Infragistics.Windows.DockManager
{
    public enum InitialPaneLocation { DockedLeft, DockedTop, DockedRight, DockedBottom, DockableFloating, FloatingOnly }
    public enum PaneLocation { Unknown, DockedLeft, DockedTop, DockedRight, DockedBottom, Floating, FloatingOnly, Document, Unpinned }
    public enum DockingIndicatorPosition { Left, Top, Right, Bottom, Center }
    public enum PaneCloseAction { HidePane, RemovePane }
    public enum PaneNavigationOrder { ActivationOrder, VisibleOrder }
    public enum PaneFlyoutAnimation { None, Fade, Slide, Resize }
    public enum FloatingWindowVisibility { Visible, Hidden, Collapsed, SyncWithDockManagerWindow }

    /// <summary>A pane holding one piece of content; it can be docked, floated, pinned or closed.</summary>
    public class ContentPane : HeaderedContentControl
    {
        public static readonly DependencyProperty IsPinnedProperty = DependencyProperty.Register("IsPinned", typeof(bool), typeof(ContentPane), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty CloseActionProperty = DependencyProperty.Register("CloseAction", typeof(PaneCloseAction), typeof(ContentPane));
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(ImageSource), typeof(ContentPane));
        public static readonly DependencyProperty HeaderVisibilityProperty = DependencyProperty.Register("HeaderVisibility", typeof(Visibility), typeof(ContentPane), new FrameworkPropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty SerializationIdProperty = DependencyProperty.Register("SerializationId", typeof(string), typeof(ContentPane));
        public static readonly DependencyProperty AllowCloseProperty = DependencyProperty.Register("AllowClose", typeof(bool), typeof(ContentPane), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty AllowPinningProperty = DependencyProperty.Register("AllowPinning", typeof(bool), typeof(ContentPane), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty AllowDockingProperty = DependencyProperty.Register("AllowDocking", typeof(bool), typeof(ContentPane), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty AllowFloatingOnlyProperty = DependencyProperty.Register("AllowFloatingOnly", typeof(bool), typeof(ContentPane), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty AllowInDocumentHostProperty = DependencyProperty.Register("AllowInDocumentHost", typeof(bool), typeof(ContentPane), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty TabHeaderProperty = DependencyProperty.Register("TabHeader", typeof(object), typeof(ContentPane));
        private static readonly DependencyPropertyKey IsActivePanePropertyKey = DependencyProperty.RegisterReadOnly("IsActivePane", typeof(bool), typeof(ContentPane), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsActivePaneProperty = IsActivePanePropertyKey.DependencyProperty;

        public static readonly RoutedEvent ExecutingCommandEvent = EventManager.RegisterRoutedEvent("ExecutingCommand", RoutingStrategy.Bubble, typeof(EventHandler<ExecutingCommandEventArgs>), typeof(ContentPane));
        public static readonly RoutedEvent ExecutedCommandEvent = EventManager.RegisterRoutedEvent("ExecutedCommand", RoutingStrategy.Bubble, typeof(EventHandler<ExecutedCommandEventArgs>), typeof(ContentPane));
        public static readonly RoutedEvent ClosingEvent = EventManager.RegisterRoutedEvent("Closing", RoutingStrategy.Bubble, typeof(EventHandler<PaneClosingEventArgs>), typeof(ContentPane));
        public static readonly RoutedEvent ClosedEvent = EventManager.RegisterRoutedEvent("Closed", RoutingStrategy.Bubble, typeof(EventHandler<PaneClosedEventArgs>), typeof(ContentPane));
        /// <summary>
        /// Declared but never raised, since this stub's pane header has no options menu; the
        /// library raises it when the user opens a pane's options menu.
        /// </summary>
        public static readonly RoutedEvent OptionsMenuOpeningEvent = EventManager.RegisterRoutedEvent("OptionsMenuOpening", RoutingStrategy.Bubble, typeof(EventHandler<PaneOptionsMenuOpeningEventArgs>), typeof(ContentPane));

        /// <summary>The header above the content, which fills the rest of the pane.</summary>
        private static readonly ControlTemplate PaneTemplate = CreateTemplate();

        private static ControlTemplate CreateTemplate()
        {
            // The header shows only the Header content. It has no pin, close or options-menu
            // buttons as the library's pane header does, so here a pane can only be closed, pinned
            // or moved through ContentPaneCommands or its methods.
            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(ContentPresenter.ContentSourceProperty, "Header");
            header.SetValue(DockPanel.DockProperty, Dock.Top);
            header.SetBinding(VisibilityProperty, new Binding(nameof(HeaderVisibility)) { RelativeSource = RelativeSource.TemplatedParent });
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(header);
            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            var template = new ControlTemplate(typeof(ContentPane)) { VisualTree = panel };
            template.Seal();
            return template;
        }

        public ContentPane()
        {
            Template = PaneTemplate;
            // These bindings have no CanExecute handler, so every command sent to a pane counts as
            // enabled. AllowClose, AllowPinning, AllowDocking, AllowFloatingOnly and
            // AllowInDocumentHost are stored but never checked. The library disables a pane
            // command that these settings forbid.
            foreach (RoutedCommand command in ContentPaneCommands.All)
                CommandBindings.Add(new CommandBinding(command, (s, e) => ExecuteCommand((RoutedCommand)e.Command)));
        }

        public bool IsPinned { get => (bool)GetValue(IsPinnedProperty); set => SetValue(IsPinnedProperty, value); }
        public PaneCloseAction CloseAction { get => (PaneCloseAction)GetValue(CloseActionProperty); set => SetValue(CloseActionProperty, value); }
        public ImageSource Image { get => (ImageSource)GetValue(ImageProperty); set => SetValue(ImageProperty, value); }
        public bool HasImage => Image != null;
        public Visibility HeaderVisibility { get => (Visibility)GetValue(HeaderVisibilityProperty); set => SetValue(HeaderVisibilityProperty, value); }
        public string SerializationId { get => (string)GetValue(SerializationIdProperty); set => SetValue(SerializationIdProperty, value); }
        public bool AllowClose { get => (bool)GetValue(AllowCloseProperty); set => SetValue(AllowCloseProperty, value); }
        public bool AllowPinning { get => (bool)GetValue(AllowPinningProperty); set => SetValue(AllowPinningProperty, value); }
        public bool AllowDocking { get => (bool)GetValue(AllowDockingProperty); set => SetValue(AllowDockingProperty, value); }
        public bool AllowFloatingOnly { get => (bool)GetValue(AllowFloatingOnlyProperty); set => SetValue(AllowFloatingOnlyProperty, value); }
        public bool AllowInDocumentHost { get => (bool)GetValue(AllowInDocumentHostProperty); set => SetValue(AllowInDocumentHostProperty, value); }
        public object TabHeader { get => GetValue(TabHeaderProperty); set => SetValue(TabHeaderProperty, value); }
        public bool IsActivePane => (bool)GetValue(IsActivePaneProperty);
        /// <summary>True for the document pane activated last, while focus may be in a docked pane.</summary>
        public bool IsActiveDocument => XamDockManager.GetDockManager(this)?.ActiveDocument == this;

        /// <summary>True when the pane and every container holding it are visible.</summary>
        public bool IsVisibleResolved
        {
            get
            {
                for (DependencyObject current = this; current != null; current = DockManagerTree.GetParent(current))
                    if (current is UIElement element && element.Visibility != Visibility.Visible) return false;
                return true;
            }
        }

        /// <summary>Where the pane is now: in the document host, docked, floating or unpinned.</summary>
        public PaneLocation PaneLocation => XamDockManager.GetPaneLocation(this);

        public event EventHandler<ExecutingCommandEventArgs> ExecutingCommand { add => AddHandler(ExecutingCommandEvent, value); remove => RemoveHandler(ExecutingCommandEvent, value); }
        public event EventHandler<ExecutedCommandEventArgs> ExecutedCommand { add => AddHandler(ExecutedCommandEvent, value); remove => RemoveHandler(ExecutedCommandEvent, value); }
        public event EventHandler<PaneClosingEventArgs> Closing { add => AddHandler(ClosingEvent, value); remove => RemoveHandler(ClosingEvent, value); }
        public event EventHandler<PaneClosedEventArgs> Closed { add => AddHandler(ClosedEvent, value); remove => RemoveHandler(ClosedEvent, value); }
        public event EventHandler<PaneOptionsMenuOpeningEventArgs> OptionsMenuOpening { add => AddHandler(OptionsMenuOpeningEvent, value); remove => RemoveHandler(OptionsMenuOpeningEvent, value); }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Showing or hiding a pane changes what its split pane or tab group shows.
            if (e.Property == VisibilityProperty) DockManagerTree.Remeasure(this);
        }

        internal void SetIsActivePane(bool value) => SetValue(IsActivePanePropertyKey, value);

        /// <summary>A click in the pane makes it the active pane.</summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            XamDockManager manager = XamDockManager.GetDockManager(this);
            if (manager != null) manager.ActivePane = this;
        }

        /// <summary>Makes this the active pane of its dock manager and gives it the focus.</summary>
        public bool Activate()
        {
            if (Visibility != Visibility.Visible) Visibility = Visibility.Visible;
            if (Parent is TabControl tabs) tabs.SelectedItem = this;
            XamDockManager manager = XamDockManager.GetDockManager(this);
            if (manager != null) manager.ActivePane = this;
            Focus();
            return manager == null || manager.ActivePane == this;
        }

        /// <summary>Raises Closing (which may cancel), then hides or removes the pane, then raises Closed.</summary>
        public void Close()
        {
            var closing = new PaneClosingEventArgs { RoutedEvent = ClosingEvent, Source = this };
            RaiseEvent(closing);
            if (closing.Cancel) return;
            XamDockManager manager = XamDockManager.GetDockManager(this);
            if (CloseAction == PaneCloseAction.RemovePane)
                DockManagerTree.Detach(this);
            else
                Visibility = Visibility.Collapsed;
            if (manager != null && manager.ActivePane == this) manager.ActivePane = null;
            RaiseEvent(new PaneClosedEventArgs { RoutedEvent = ClosedEvent, Source = this });
        }

        /// <summary>Runs one of the ContentPaneCommands, raising ExecutingCommand (which may cancel) and ExecutedCommand.</summary>
        public bool ExecuteCommand(RoutedCommand command)
        {
            var executing = new ExecutingCommandEventArgs(command) { RoutedEvent = ExecutingCommandEvent, Source = this };
            RaiseEvent(executing);
            if (executing.Cancel) return false;
            XamDockManager manager = XamDockManager.GetDockManager(this);
            bool done = true;
            // Toggling the pinned state only flips IsPinned: the pane stays in its split pane and
            // keeps showing, while the library moves an unpinned pane to a tab in an unpinned tab
            // area. Flyout and FlyIn only set or clear CurrentFlyoutPane, and nothing flies out.
            // ChangeToDockable always docks the pane on the left in a new split pane, rather than
            // returning it to its earlier dockable position as the library does.
            if (command == ContentPaneCommands.Close) Close();
            else if (command == ContentPaneCommands.ActivatePane) done = Activate();
            else if (command == ContentPaneCommands.TogglePinnedState) IsPinned = !IsPinned;
            else if (command == ContentPaneCommands.Flyout) { if (manager != null && !IsPinned) manager.CurrentFlyoutPane = this; else done = false; }
            else if (command == ContentPaneCommands.FlyIn) { if (manager != null && manager.CurrentFlyoutPane == this) manager.CurrentFlyoutPane = null; else done = false; }
            else if (command == ContentPaneCommands.ChangeToDocument) done = manager?.MoveTo(this, PaneLocation.Document) ?? false;
            else if (command == ContentPaneCommands.ChangeToDockable) done = manager?.MoveTo(this, PaneLocation.DockedLeft) ?? false;
            else if (command == ContentPaneCommands.ChangeToFloatingOnly) done = manager?.MoveTo(this, PaneLocation.FloatingOnly) ?? false;
            else done = false;
            if (done) RaiseEvent(new ExecutedCommandEventArgs(command) { RoutedEvent = ExecutedCommandEvent, Source = this });
            return done;
        }

    }

    /// <summary>Placeholder left where a pane was before it moved elsewhere.</summary>
    public class ContentPanePlaceholder : FrameworkElement
    {
        public ContentPanePlaceholder() { }

        public ContentPanePlaceholder(ContentPane pane)
        {
            Pane = pane;
        }

        public ContentPane Pane { get; internal set; }
    }

    /// <summary>
    /// Panes laid out side by side (vertical splitters) or one above the other (horizontal splitters),
    /// in proportion to their RelativeSize.
    /// </summary>
    [ContentProperty("Panes")]
    public class SplitPane : FrameworkElement
    {
        public static readonly DependencyProperty SplitterOrientationProperty = DependencyProperty.Register("SplitterOrientation", typeof(Orientation), typeof(SplitPane), new FrameworkPropertyMetadata(Orientation.Vertical, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty RelativeSizeProperty = DependencyProperty.RegisterAttached("RelativeSize", typeof(Size), typeof(SplitPane), new FrameworkPropertyMetadata(new Size(100, 100), FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        private readonly VisualCollection children;

        public SplitPane()
        {
            children = new VisualCollection(this);
            Panes = new ObservableCollection<FrameworkElement>();
            Panes.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (FrameworkElement old in e.OldItems) RemoveLogicalChild(old);
                if (e.NewItems != null) foreach (FrameworkElement added in e.NewItems) AddLogicalChild(added);
                DockManagerTree.Sync(children, Panes);
                DockManagerTree.Remeasure(this);
            };
        }

        protected override int VisualChildrenCount => children.Count;

        protected override Visual GetVisualChild(int index) => children[index];

        /// <summary>
        /// No splitter bars are placed between the panes, so the user cannot resize them; the
        /// library puts a draggable splitter between adjacent panes of a split pane.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize) => DockManagerTree.Split(Panes, availableSize, SplitterOrientation == Orientation.Vertical, false);

        protected override Size ArrangeOverride(Size finalSize) => DockManagerTree.Split(Panes, finalSize, SplitterOrientation == Orientation.Vertical, true);

        public Orientation SplitterOrientation { get => (Orientation)GetValue(SplitterOrientationProperty); set => SetValue(SplitterOrientationProperty, value); }

        public ObservableCollection<FrameworkElement> Panes { get; }

        protected override System.Collections.IEnumerator LogicalChildren => Panes.ToList().GetEnumerator();

        public static Size GetRelativeSize(DependencyObject d) => (Size)d.GetValue(RelativeSizeProperty);

        public static void SetRelativeSize(DependencyObject d, Size value) => d.SetValue(RelativeSizeProperty, value);
    }

    /// <summary>Content panes shown as tabs: each pane gets a PaneTabItem showing its header; the selected pane fills the group.</summary>
    public class TabGroupPane : TabControl
    {
        public static readonly DependencyProperty IsTabItemAreaVisibleProperty = DependencyProperty.Register("IsTabItemAreaVisible", typeof(bool), typeof(TabGroupPane), new FrameworkPropertyMetadata(true));

        public bool IsTabItemAreaVisible { get => (bool)GetValue(IsTabItemAreaVisibleProperty); set => SetValue(IsTabItemAreaVisibleProperty, value); }

        protected override bool IsItemItsOwnContainerOverride(object item) => item is PaneTabItem;

        protected override DependencyObject GetContainerForItemOverride() => new PaneTabItem();

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is PaneTabItem tab && item is ContentPane pane)
            {
                tab.SetBinding(HeaderedContentControl.HeaderProperty, new Binding(nameof(ContentPane.Header)) { Source = pane });
                tab.SetBinding(VisibilityProperty, new Binding(nameof(Visibility)) { Source = pane });
            }
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            DockManagerTree.Remeasure(this);
        }
    }

    /// <summary>The tab of a content pane in a TabGroupPane.</summary>
    public class PaneTabItem : TabItem
    {
        public ContentPane Pane => Content as ContentPane ?? DataContext as ContentPane;

        /// <summary>A click on the tab makes its pane the active pane.</summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            Pane?.Activate();
        }
    }

    /// <summary>The document area of a dock manager: its split panes side by side, filling the area.</summary>
    [ContentProperty("Panes")]
    public class DocumentContentHost : FrameworkElement
    {
        private readonly VisualCollection children;

        public DocumentContentHost()
        {
            children = new VisualCollection(this);
            Panes = new ObservableCollection<SplitPane>();
            Panes.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (SplitPane old in e.OldItems) RemoveLogicalChild(old);
                if (e.NewItems != null) foreach (SplitPane added in e.NewItems) AddLogicalChild(added);
                DockManagerTree.Sync(children, Panes);
                InvalidateMeasure();
            };
        }

        public ObservableCollection<SplitPane> Panes { get; }

        protected override int VisualChildrenCount => children.Count;

        protected override Visual GetVisualChild(int index) => children[index];

        protected override Size MeasureOverride(Size availableSize) => DockManagerTree.Split(Panes, availableSize, true, false);

        protected override Size ArrangeOverride(Size finalSize) => DockManagerTree.Split(Panes, finalSize, true, true);

        protected override System.Collections.IEnumerator LogicalChildren => Panes.ToList().GetEnumerator();
    }

    /// <summary>The docking targets shown while a pane is dragged.</summary>
    public class DockingIndicator : Control
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(DockingIndicatorPosition), typeof(DockingIndicator));

        public DockingIndicatorPosition Position { get => (DockingIndicatorPosition)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
    }

    public static class ContentPaneCommands
    {
        private static RoutedCommand Make(string name) => new RoutedCommand(name, typeof(ContentPaneCommands));

        public static readonly RoutedCommand ActivatePane = Make("ActivatePane");
        public static readonly RoutedCommand ChangeToDockable = Make("ChangeToDockable");
        public static readonly RoutedCommand ChangeToDocument = Make("ChangeToDocument");
        public static readonly RoutedCommand ChangeToFloatingOnly = Make("ChangeToFloatingOnly");
        public static readonly RoutedCommand Close = Make("Close");
        public static readonly RoutedCommand FlyIn = Make("FlyIn");
        public static readonly RoutedCommand Flyout = Make("Flyout");
        public static readonly RoutedCommand TogglePinnedState = Make("TogglePinnedState");

        internal static RoutedCommand[] All => new[] { ActivatePane, ChangeToDockable, ChangeToDocument, ChangeToFloatingOnly, Close, FlyIn, Flyout, TogglePinnedState };
    }
}
