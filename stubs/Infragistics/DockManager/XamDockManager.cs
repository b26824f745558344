// Stands in for the Infragistics WPF v21.2 DockManager library: the dock manager, its events, drag actions and layouts.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DockManager.Dragging;
using Infragistics.Windows.DockManager.Events;

namespace Infragistics.Windows.DockManager
{
    /// <summary>
    /// Hosts docked and floating SplitPanes (Panes) around its Content, normally a DocumentContentHost;
    /// tracks the active pane and saves/loads the arrangement of named panes.
    /// </summary>
    public class XamDockManager : ContentControl
    {
        public static readonly DependencyProperty InitialLocationProperty = DependencyProperty.RegisterAttached("InitialLocation", typeof(InitialPaneLocation), typeof(XamDockManager), new FrameworkPropertyMetadata(InitialPaneLocation.DockedLeft, (d, e) => (LogicalTreeHelper.GetParent(d) as XamDockManager)?.SyncPanes()));
        public static readonly DependencyProperty FloatingLocationProperty = DependencyProperty.RegisterAttached("FloatingLocation", typeof(Point?), typeof(XamDockManager));
        public static readonly DependencyProperty FloatingSizeProperty = DependencyProperty.RegisterAttached("FloatingSize", typeof(Size), typeof(XamDockManager), new FrameworkPropertyMetadata(Size.Empty));
        public static readonly DependencyProperty AllowMaximizeFloatingWindowsProperty = DependencyProperty.Register("AllowMaximizeFloatingWindows", typeof(bool), typeof(XamDockManager));
        /// <summary>
        /// Stored only: this stub shows no flyout, so the animation setting and CurrentFlyoutPane
        /// have no visible effect, unlike the library, which slides or fades an unpinned pane out
        /// from its tab.
        /// </summary>
        public static readonly DependencyProperty FlyoutAnimationProperty = DependencyProperty.Register("FlyoutAnimation", typeof(PaneFlyoutAnimation), typeof(XamDockManager), new FrameworkPropertyMetadata(PaneFlyoutAnimation.Slide));
        public static readonly DependencyProperty FloatingWindowVisibilityProperty = DependencyProperty.Register("FloatingWindowVisibility", typeof(FloatingWindowVisibility), typeof(XamDockManager));
        public static readonly DependencyProperty CurrentFlyoutPaneProperty = DependencyProperty.Register("CurrentFlyoutPane", typeof(ContentPane), typeof(XamDockManager));

        public static readonly ResourceKey DropPreviewStyleKey = new ComponentResourceKey(typeof(XamDockManager), "DropPreviewStyleKey");

        public static readonly RoutedEvent ActivePaneChangedEvent = EventManager.RegisterRoutedEvent("ActivePaneChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<ContentPane>), typeof(XamDockManager));
        public static readonly RoutedEvent InitializePaneContentEvent = EventManager.RegisterRoutedEvent("InitializePaneContent", RoutingStrategy.Bubble, typeof(EventHandler<InitializePaneContentEventArgs>), typeof(XamDockManager));
        /// <summary>
        /// This stub has no pane dragging, so PaneDragStarting, PaneDragOver and PaneDragEnded are
        /// registered but never raised, and DockingIndicator is never shown. The library raises
        /// these events while the user drags a pane.
        /// </summary>
        public static readonly RoutedEvent PaneDragStartingEvent = EventManager.RegisterRoutedEvent("PaneDragStarting", RoutingStrategy.Bubble, typeof(EventHandler<PaneDragStartingEventArgs>), typeof(XamDockManager));
        public static readonly RoutedEvent PaneDragOverEvent = EventManager.RegisterRoutedEvent("PaneDragOver", RoutingStrategy.Bubble, typeof(EventHandler<PaneDragOverEventArgs>), typeof(XamDockManager));
        public static readonly RoutedEvent PaneDragEndedEvent = EventManager.RegisterRoutedEvent("PaneDragEnded", RoutingStrategy.Bubble, typeof(EventHandler<PaneDragEndedEventArgs>), typeof(XamDockManager));
        public static readonly RoutedEvent ToolWindowLoadedEvent = EventManager.RegisterRoutedEvent("ToolWindowLoaded", RoutingStrategy.Bubble, typeof(EventHandler<PaneToolWindowEventArgs>), typeof(XamDockManager));

        private readonly List<ContentPane> activationOrder = new List<ContentPane>();
        private ContentPane activePane;
        internal DockManagerPanel layoutPanel;
        private readonly List<PaneToolWindow> floating = new List<PaneToolWindow>();

        /// <summary>The left unpinned tab area, and a DockManagerPanel laying out the docked split panes and the content in the rest.</summary>
        private static readonly ControlTemplate ManagerTemplate = CreateTemplate();

        private static ControlTemplate CreateTemplate()
        {
            // Only a left unpinned tab area exists here, and nothing ever adds tabs to it. The
            // library's theme template has an unpinned tab area along each edge, holding the tabs
            // of the panes unpinned on that side.
            var unpinned = new FrameworkElementFactory(typeof(UnpinnedTabArea)) { Name = "PART_UnpinnedTabAreaLeft" };
            unpinned.SetValue(DockPanel.DockProperty, Dock.Left);
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(unpinned);
            panel.AppendChild(new FrameworkElementFactory(typeof(DockManagerPanel)) { Name = "PART_Panel" });
            var template = new ControlTemplate(typeof(XamDockManager)) { VisualTree = panel };
            template.Seal();
            return template;
        }

        static XamDockManager()
        {
            // No theme template: the template is set in the constructor.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XamDockManager), new FrameworkPropertyMetadata(typeof(XamDockManager)));
        }

        public XamDockManager()
        {
            Template = ManagerTemplate;
            Panes = new ObservableCollection<SplitPane>();
            Panes.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (SplitPane old in e.OldItems) RemoveLogicalChild(old);
                if (e.NewItems != null) foreach (SplitPane added in e.NewItems) AddLogicalChild(added);
                SyncPanes();
            };
            Loaded += (s, e) => SyncPanes();
            Unloaded += (s, e) => SyncPanes();
        }

        /// <summary>The docked and floating split panes (the document area is the Content).</summary>
        public ObservableCollection<SplitPane> Panes { get; }

        public bool AllowMaximizeFloatingWindows { get => (bool)GetValue(AllowMaximizeFloatingWindowsProperty); set => SetValue(AllowMaximizeFloatingWindowsProperty, value); }
        public PaneFlyoutAnimation FlyoutAnimation { get => (PaneFlyoutAnimation)GetValue(FlyoutAnimationProperty); set => SetValue(FlyoutAnimationProperty, value); }
        public FloatingWindowVisibility FloatingWindowVisibility { get => (FloatingWindowVisibility)GetValue(FloatingWindowVisibilityProperty); set => SetValue(FloatingWindowVisibilityProperty, value); }
        public ContentPane CurrentFlyoutPane { get => (ContentPane)GetValue(CurrentFlyoutPaneProperty); set => SetValue(CurrentFlyoutPaneProperty, value); }

        public bool HasDocumentContentHost => Content is DocumentContentHost;

        public DocumentContentHost DocumentContentHost => Content as DocumentContentHost;

        public ContentPane ActivePane
        {
            get => activePane;
            internal set
            {
                if (activePane == value) return;
                ContentPane old = activePane;
                activePane = value;
                old?.SetIsActivePane(false);
                if (value != null)
                {
                    value.SetIsActivePane(true);
                    activationOrder.Remove(value);
                    activationOrder.Insert(0, value);
                }
                RaiseEvent(new RoutedPropertyChangedEventArgs<ContentPane>(old, value, ActivePaneChangedEvent));
            }
        }

        /// <summary>The document pane activated last.</summary>
        public ContentPane ActiveDocument => activationOrder.FirstOrDefault(p => GetPaneLocation(p) == PaneLocation.Document);

        public event RoutedPropertyChangedEventHandler<ContentPane> ActivePaneChanged { add => AddHandler(ActivePaneChangedEvent, value); remove => RemoveHandler(ActivePaneChangedEvent, value); }
        public event EventHandler<InitializePaneContentEventArgs> InitializePaneContent { add => AddHandler(InitializePaneContentEvent, value); remove => RemoveHandler(InitializePaneContentEvent, value); }
        public event EventHandler<PaneDragStartingEventArgs> PaneDragStarting { add => AddHandler(PaneDragStartingEvent, value); remove => RemoveHandler(PaneDragStartingEvent, value); }
        public event EventHandler<PaneDragOverEventArgs> PaneDragOver { add => AddHandler(PaneDragOverEvent, value); remove => RemoveHandler(PaneDragOverEvent, value); }
        public event EventHandler<PaneDragEndedEventArgs> PaneDragEnded { add => AddHandler(PaneDragEndedEvent, value); remove => RemoveHandler(PaneDragEndedEvent, value); }
        public event EventHandler<PaneToolWindowEventArgs> ToolWindowLoaded { add => AddHandler(ToolWindowLoadedEvent, value); remove => RemoveHandler(ToolWindowLoadedEvent, value); }

        protected virtual void OnToolWindowLoaded(PaneToolWindowEventArgs args)
        {
            args.RoutedEvent = ToolWindowLoadedEvent;
            args.Source = this;
            RaiseEvent(args);
        }

        /// <summary>Shows a split pane in a floating window (the split pane must be one of Panes with a floating location).</summary>
        protected internal void ShowFloating(SplitPane splitPane)
        {
            var window = new PaneToolWindow(splitPane);
            Point? location = GetFloatingLocation(splitPane);
            if (location.HasValue) { window.Left = location.Value.X; window.Top = location.Value.Y; }
            Size size = GetFloatingSize(splitPane);
            if (!size.IsEmpty) { window.Width = size.Width; window.Height = size.Height; }
            floating.Add(window);
            window.Show(this, false);
            OnToolWindowLoaded(new PaneToolWindowEventArgs(window));
        }

        internal static bool IsFloating(SplitPane split)
            => GetInitialLocation(split) == InitialPaneLocation.DockableFloating || GetInitialLocation(split) == InitialPaneLocation.FloatingOnly;

        /// <summary>
        /// Makes the docked split panes and the content the visual children of the template's panel, and shows each floating
        /// split pane in a window of its own while the manager is loaded.
        /// </summary>
        private void SyncPanes()
        {
            foreach (PaneToolWindow window in floating.Where(w => !IsLoaded || !Panes.Contains(w.Pane) || !IsFloating(w.Pane)).ToList())
            {
                floating.Remove(window);
                window.Close();
            }
            layoutPanel?.Sync(Panes.Where(p => !IsFloating(p)).Cast<UIElement>().Concat(new[] { Content as UIElement }).Where(e => e != null));
            if (IsLoaded)
                foreach (SplitPane split in Panes.Where(p => IsFloating(p) && floating.All(w => w.Pane != p)).ToList())
                    ShowFloating(split);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            layoutPanel = GetTemplateChild("PART_Panel") as DockManagerPanel;
            SyncPanes();
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            SyncPanes();
        }

        #region Attached properties

        public static InitialPaneLocation GetInitialLocation(DependencyObject d) => (InitialPaneLocation)d.GetValue(InitialLocationProperty);
        public static void SetInitialLocation(DependencyObject d, InitialPaneLocation value) => d.SetValue(InitialLocationProperty, value);
        public static Point? GetFloatingLocation(DependencyObject d) => (Point?)d.GetValue(FloatingLocationProperty);
        public static void SetFloatingLocation(DependencyObject d, Point? value) => d.SetValue(FloatingLocationProperty, value);
        public static Size GetFloatingSize(DependencyObject d) => (Size)d.GetValue(FloatingSizeProperty);
        public static void SetFloatingSize(DependencyObject d, Size value) => d.SetValue(FloatingSizeProperty, value);

        /// <summary>The dock manager an element (pane, split pane, tab group...) belongs to.</summary>
        public static XamDockManager GetDockManager(DependencyObject d)
        {
            for (DependencyObject current = d; current != null; current = DockManagerTree.GetParent(current))
            {
                if (current is XamDockManager manager) return manager;
                if (current is PaneToolWindow window) return window.Owner as XamDockManager;
            }
            return null;
        }

        /// <summary>Where a pane or split pane is: document area, docked side, floating, or unpinned.</summary>
        public static PaneLocation GetPaneLocation(DependencyObject d)
        {
            if (d is ContentPane pane && !pane.IsPinned) return PaneLocation.Unpinned;
            SplitPane root = null;
            for (DependencyObject current = d; current != null; current = DockManagerTree.GetParent(current))
            {
                if (current is DocumentContentHost) return PaneLocation.Document;
                if (current is SplitPane split) root = split;
                if (current is XamDockManager) break;
            }
            if (root == null) return PaneLocation.Unknown;
            switch (GetInitialLocation(root))
            {
                case InitialPaneLocation.DockedLeft: return PaneLocation.DockedLeft;
                case InitialPaneLocation.DockedTop: return PaneLocation.DockedTop;
                case InitialPaneLocation.DockedRight: return PaneLocation.DockedRight;
                case InitialPaneLocation.DockedBottom: return PaneLocation.DockedBottom;
                case InitialPaneLocation.FloatingOnly: return PaneLocation.FloatingOnly;
                default: return PaneLocation.Floating;
            }
        }

        #endregion

        #region Panes

        /// <summary>All content panes, in activation order (most recent first) or in tree order.</summary>
        public IEnumerable<ContentPane> GetPanes(PaneNavigationOrder order)
        {
            List<ContentPane> all = DockManagerTree.Descendants(this).OfType<ContentPane>().ToList();
            if (order == PaneNavigationOrder.VisibleOrder) return all;
            return activationOrder.Where(all.Contains).Concat(all.Where(p => !activationOrder.Contains(p))).ToList();
        }

        /// <summary>Adds a pane for <paramref name="content"/> to the document area and returns it.</summary>
        public ContentPane AddDocument(object header, object content)
        {
            var pane = new ContentPane { Header = header, Content = content };
            TabGroupPane group = DocumentGroup();
            group.Items.Add(pane);
            return pane;
        }

        private TabGroupPane DocumentGroup()
        {
            if (!(Content is DocumentContentHost host))
            {
                host = new DocumentContentHost();
                Content = host;
            }
            TabGroupPane group = DockManagerTree.Descendants(host).OfType<TabGroupPane>().FirstOrDefault();
            if (group == null)
            {
                SplitPane split = host.Panes.FirstOrDefault();
                if (split == null) { split = new SplitPane(); host.Panes.Add(split); }
                group = new TabGroupPane();
                split.Panes.Add(group);
            }
            return group;
        }

        /// <summary>Moves a pane into the document area, a docked split pane or a floating-only one.</summary>
        internal bool MoveTo(ContentPane pane, PaneLocation location)
        {
            if (GetPaneLocation(pane) == location) return false;
            DockManagerTree.Detach(pane);
            if (location == PaneLocation.Document)
            {
                DocumentGroup().Items.Add(pane);
            }
            else
            {
                var split = new SplitPane();
                SetInitialLocation(split, location == PaneLocation.FloatingOnly ? InitialPaneLocation.FloatingOnly : InitialPaneLocation.DockedLeft);
                split.Panes.Add(pane);
                Panes.Add(split);
            }
            return true;
        }

        #endregion

        #region Layout

        /// <summary>Writes the arrangement of the panes (by Name or SerializationId) as XML.</summary>
        public string SaveLayout()
        {
            var root = new XElement("xamDockManager",
                new XElement("contentPanes", GetPanes(PaneNavigationOrder.VisibleOrder).Select(p => new XElement("contentPane",
                    new XAttribute("name", p.Name ?? string.Empty),
                    new XAttribute("serializationId", p.SerializationId ?? string.Empty),
                    new XAttribute("isPinned", p.IsPinned),
                    new XAttribute("visible", p.Visibility == Visibility.Visible)))),
                new XElement("panes", Panes.Select(s => Save(s, true))),
                Content is DocumentContentHost host ? new XElement("documentContentHost", host.Panes.Select(s => Save(s, false))) : null);
            return root.ToString();
        }

        public void SaveLayout(Stream stream)
        {
            using (var writer = new StreamWriter(stream, System.Text.Encoding.UTF8, 1024, true))
                writer.Write(SaveLayout());
        }

        private static XElement Save(FrameworkElement element, bool root)
        {
            switch (element)
            {
                case SplitPane split:
                    var e = new XElement("splitPane", new XAttribute("orientation", split.SplitterOrientation), new XAttribute("relativeSize", SplitPane.GetRelativeSize(split)), split.Panes.Select(p => Save(p, false)));
                    if (root)
                    {
                        e.Add(new XAttribute("location", GetInitialLocation(split)));
                        Point? floating = GetFloatingLocation(split);
                        if (floating.HasValue) e.Add(new XAttribute("floatingLocation", floating.Value));
                        e.Add(new XAttribute("floatingSize", GetFloatingSize(split)));
                    }
                    return e;
                case TabGroupPane group:
                    return new XElement("tabGroup", new XAttribute("selectedIndex", group.SelectedIndex), new XAttribute("relativeSize", SplitPane.GetRelativeSize(group)), group.Items.OfType<ContentPane>().Select(p => Save(p, false)));
                case ContentPane pane:
                    return new XElement("contentPane", new XAttribute("name", pane.Name ?? string.Empty), new XAttribute("serializationId", pane.SerializationId ?? string.Empty), new XAttribute("relativeSize", SplitPane.GetRelativeSize(pane)));
                default:
                    return new XElement("element", new XAttribute("name", element.Name ?? string.Empty));
            }
        }

        /// <summary>
        /// Rearranges the panes as a saved layout describes. Panes are matched by Name (or
        /// SerializationId); a pane the layout names but that does not exist is created and
        /// InitializePaneContent is raised so its content can be supplied.
        /// </summary>
        public void LoadLayout(string layout)
        {
            XElement root = XElement.Parse(layout);
            Dictionary<string, ContentPane> existing = new Dictionary<string, ContentPane>();
            foreach (ContentPane pane in GetPanes(PaneNavigationOrder.VisibleOrder))
            {
                string key = Key(pane.Name, pane.SerializationId);
                if (key.Length > 0 && !existing.ContainsKey(key)) existing[key] = pane;
                DockManagerTree.Detach(pane);
            }
            // Removed one by one (not Clear, whose notification names no old items), so each leaves the logical tree.
            foreach (SplitPane old in Panes.ToList()) Panes.Remove(old);
            foreach (XElement split in root.Element("panes")?.Elements("splitPane") ?? Enumerable.Empty<XElement>())
            {
                var pane = (SplitPane)Load(split, existing);
                SetInitialLocation(pane, (InitialPaneLocation)Enum.Parse(typeof(InitialPaneLocation), (string)split.Attribute("location") ?? "DockedLeft"));
                if (split.Attribute("floatingLocation") != null) SetFloatingLocation(pane, Point.Parse((string)split.Attribute("floatingLocation")));
                if (split.Attribute("floatingSize") != null) SetFloatingSize(pane, Size.Parse((string)split.Attribute("floatingSize")));
                Panes.Add(pane);
            }
            XElement documents = root.Element("documentContentHost");
            if (documents != null)
            {
                var host = Content as DocumentContentHost ?? new DocumentContentHost();
                foreach (SplitPane old in host.Panes.ToList()) host.Panes.Remove(old);
                foreach (XElement split in documents.Elements("splitPane"))
                    host.Panes.Add((SplitPane)Load(split, existing));
                Content = host;
            }
            foreach (XElement state in root.Element("contentPanes")?.Elements("contentPane") ?? Enumerable.Empty<XElement>())
            {
                ContentPane pane = GetPanes(PaneNavigationOrder.VisibleOrder).FirstOrDefault(p => Key(p.Name, p.SerializationId) == Key((string)state.Attribute("name"), (string)state.Attribute("serializationId")));
                if (pane == null) continue;
                pane.IsPinned = (bool?)state.Attribute("isPinned") ?? true;
                pane.Visibility = ((bool?)state.Attribute("visible") ?? true) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>Loads a layout; panes it names that do not exist are created (the stand-in always does so).</summary>
        public void LoadLayout(string layout, bool createMissingPanes) => LoadLayout(layout);

        public void LoadLayout(Stream stream)
        {
            using (var reader = new StreamReader(stream))
                LoadLayout(reader.ReadToEnd());
        }

        private static string Key(string name, string serializationId) => !string.IsNullOrEmpty(serializationId) ? "id:" + serializationId : !string.IsNullOrEmpty(name) ? "name:" + name : string.Empty;

        private FrameworkElement Load(XElement element, Dictionary<string, ContentPane> existing)
        {
            FrameworkElement result;
            switch (element.Name.LocalName)
            {
                case "splitPane":
                    var split = new SplitPane { SplitterOrientation = (Orientation)Enum.Parse(typeof(Orientation), (string)element.Attribute("orientation") ?? "Vertical") };
                    foreach (XElement child in element.Elements()) split.Panes.Add(Load(child, existing));
                    result = split;
                    break;
                case "tabGroup":
                    var group = new TabGroupPane();
                    foreach (XElement child in element.Elements("contentPane")) group.Items.Add(Load(child, existing));
                    group.SelectedIndex = (int?)element.Attribute("selectedIndex") ?? 0;
                    result = group;
                    break;
                default:
                    string name = (string)element.Attribute("name");
                    string id = (string)element.Attribute("serializationId");
                    if (!existing.TryGetValue(Key(name, id), out ContentPane pane))
                    {
                        pane = new ContentPane { SerializationId = string.IsNullOrEmpty(id) ? null : id };
                        if (!string.IsNullOrEmpty(name)) pane.Name = name;
                        RaiseEvent(new InitializePaneContentEventArgs(pane) { RoutedEvent = InitializePaneContentEvent, Source = this });
                    }
                    result = pane;
                    break;
            }
            if (element.Attribute("relativeSize") != null) SplitPane.SetRelativeSize(result, Size.Parse((string)element.Attribute("relativeSize")));
            return result;
        }

        #endregion

    }

    /// <summary>The panel in the dock manager's template holding its docked split panes and its content.</summary>
    public class DockManagerPanel : FrameworkElement
    {
        private readonly VisualCollection docked;

        public DockManagerPanel()
        {
            docked = new VisualCollection(this);
        }

        private XamDockManager Manager => (XamDockManager)TemplatedParent;

        /// <summary>Makes the wanted elements, and only them, the visual children.</summary>
        internal void Sync(IEnumerable<UIElement> wanted)
        {
            DockManagerTree.Sync(docked, wanted);
            InvalidateMeasure();
        }

        protected override int VisualChildrenCount => docked.Count;

        protected override Visual GetVisualChild(int index) => docked[index];

        /// <summary>
        /// Docks the shown split panes at their sides in Panes order; one without a set width (or height)
        /// shares the room left with the panes after it and the content (if any), which fills the rest.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            // Docked split panes get no splitter bars between them or the content, so their sizes
            // come only from Width, Height and the shared room; the library lets the user drag a
            // splitter to resize a docked pane.
            XamDockManager manager = Manager;
            List<SplitPane> shown = manager.Panes.Where(p => !XamDockManager.IsFloating(p) && DockManagerTree.Shows(p)).ToList();
            double usedWidth = 0, usedHeight = 0, width = 0, height = 0, contentShare = manager.Content is UIElement c && c.Visibility != Visibility.Collapsed ? 1 : 0;
            foreach (SplitPane split in manager.Panes.Where(p => !XamDockManager.IsFloating(p) && !shown.Contains(p))) split.Measure(new Size());
            for (int i = 0; i < shown.Count; i++)
            {
                SplitPane split = shown[i];
                double roomWidth = Math.Max(0, constraint.Width - usedWidth), roomHeight = Math.Max(0, constraint.Height - usedHeight);
                if (IsSide(split))
                {
                    split.Measure(new Size(double.IsNaN(split.Width) ? roomWidth / (shown.Count - i + contentShare) : roomWidth, roomHeight));
                    height = Math.Max(height, usedHeight + split.DesiredSize.Height);
                    usedWidth += split.DesiredSize.Width;
                }
                else
                {
                    split.Measure(new Size(roomWidth, double.IsNaN(split.Height) ? roomHeight / (shown.Count - i + contentShare) : roomHeight));
                    width = Math.Max(width, usedWidth + split.DesiredSize.Width);
                    usedHeight += split.DesiredSize.Height;
                }
            }
            if (manager.Content is UIElement content)
            {
                content.Measure(new Size(Math.Max(0, constraint.Width - usedWidth), Math.Max(0, constraint.Height - usedHeight)));
                usedWidth += content.DesiredSize.Width;
                usedHeight += content.DesiredSize.Height;
            }
            return new Size(Math.Max(width, usedWidth), Math.Max(height, usedHeight));
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            XamDockManager manager = Manager;
            Rect room = new Rect(arrangeSize);
            foreach (SplitPane split in manager.Panes.Where(p => !XamDockManager.IsFloating(p)))
            {
                if (!DockManagerTree.Shows(split)) { split.Arrange(new Rect()); continue; }
                double width = Math.Min(split.DesiredSize.Width, room.Width), height = Math.Min(split.DesiredSize.Height, room.Height);
                switch (XamDockManager.GetInitialLocation(split))
                {
                    case InitialPaneLocation.DockedLeft: split.Arrange(new Rect(room.X, room.Y, width, room.Height)); room.X += width; room.Width -= width; break;
                    case InitialPaneLocation.DockedRight: split.Arrange(new Rect(room.Right - width, room.Y, width, room.Height)); room.Width -= width; break;
                    case InitialPaneLocation.DockedTop: split.Arrange(new Rect(room.X, room.Y, room.Width, height)); room.Y += height; room.Height -= height; break;
                    default: split.Arrange(new Rect(room.X, room.Bottom - height, room.Width, height)); room.Height -= height; break;
                }
            }
            (manager.Content as UIElement)?.Arrange(room);
            return arrangeSize;
        }

        private static bool IsSide(SplitPane split) => XamDockManager.GetInitialLocation(split) == InitialPaneLocation.DockedLeft || XamDockManager.GetInitialLocation(split) == InitialPaneLocation.DockedRight;
    }

    /// <summary>Floating window of a dock manager holding one split pane.</summary>
    public class PaneToolWindow : ToolWindow
    {
        static PaneToolWindow()
        {
            // No theme template: the split pane (a logical child of the dock manager) is the only visual child.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PaneToolWindow), new FrameworkPropertyMetadata(typeof(PaneToolWindow)));
        }

        internal PaneToolWindow(SplitPane pane)
        {
            Pane = pane;
            AddVisualChild(pane);
        }

        public SplitPane Pane { get; }

        protected override int VisualChildrenCount => VisualTreeHelper.GetParent(Pane) == this ? 1 : 0;

        protected override Visual GetVisualChild(int index) => Pane;

        protected override Size MeasureOverride(Size constraint)
        {
            Pane.Measure(constraint);
            return Pane.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Pane.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnClosed(EventArgs e)
        {
            RemoveVisualChild(Pane);
            base.OnClosed(e);
        }
    }

    /// <summary>Walks the logical structure of panes (split panes, tab groups, document host).</summary>
    internal static class DockManagerTree
    {
        /// <summary>True for a visible pane, or a visible split pane or tab group holding one.</summary>
        public static bool Shows(UIElement element)
            => element.Visibility != Visibility.Collapsed
               && (element is SplitPane split ? split.Panes.Any(Shows) : !(element is TabGroupPane group) || group.Items.OfType<UIElement>().Any(Shows));

        /// <summary>Makes the wanted elements, and only them, the visual children held in <paramref name="children"/>.</summary>
        public static void Sync(VisualCollection children, IEnumerable<UIElement> wanted)
        {
            List<UIElement> list = wanted.ToList();
            foreach (Visual old in children.Cast<Visual>().Where(v => !list.Contains(v)).ToList()) children.Remove(old);
            foreach (UIElement added in list.Where(e => !children.Contains(e))) children.Add(added);
        }

        /// <summary>Has the containers of a changed pane, up to its dock manager, measure again: what they show may have changed.</summary>
        public static void Remeasure(DependencyObject d)
        {
            for (DependencyObject current = d; current != null; current = GetParent(current))
            {
                (current as UIElement)?.InvalidateMeasure();
                if (current is XamDockManager manager) { manager.layoutPanel?.InvalidateMeasure(); break; }
            }
        }

        /// <summary>
        /// Measures (or arranges) the shown panes side by side (across) or one above the other, each
        /// taking room in proportion to its RelativeSize; the panes fill the room they are given.
        /// </summary>
        public static Size Split(IEnumerable<FrameworkElement> panes, Size size, bool across, bool arrange)
        {
            List<FrameworkElement> all = panes.ToList(), shown = all.Where(Shows).ToList();
            double total = shown.Sum(p => Weight(p, across)), length = across ? size.Width : size.Height, offset = 0, breadth = 0;
            foreach (FrameworkElement pane in all)
            {
                if (!shown.Contains(pane))
                {
                    if (arrange) pane.Arrange(new Rect()); else pane.Measure(new Size());
                    continue;
                }
                double share = length * Weight(pane, across) / total;
                Size room = across ? new Size(share, size.Height) : new Size(size.Width, share);
                if (arrange)
                {
                    pane.Arrange(new Rect(across ? new Point(offset, 0) : new Point(0, offset), room));
                    offset += share;
                    continue;
                }
                pane.Measure(room);
                offset += across ? pane.DesiredSize.Width : pane.DesiredSize.Height;
                breadth = Math.Max(breadth, across ? pane.DesiredSize.Height : pane.DesiredSize.Width);
            }
            if (arrange) return size;
            Size natural = across ? new Size(offset, breadth) : new Size(breadth, offset);
            return new Size(double.IsInfinity(size.Width) ? natural.Width : size.Width, double.IsInfinity(size.Height) ? natural.Height : size.Height);
        }

        private static double Weight(FrameworkElement pane, bool across) => across ? SplitPane.GetRelativeSize(pane).Width : SplitPane.GetRelativeSize(pane).Height;

        public static DependencyObject GetParent(DependencyObject d)
            => LogicalTreeHelper.GetParent(d) ?? (d is System.Windows.Media.Visual ? System.Windows.Media.VisualTreeHelper.GetParent(d) : null);

        public static IEnumerable<FrameworkElement> Descendants(FrameworkElement root)
        {
            IEnumerable<FrameworkElement> children;
            switch (root)
            {
                case XamDockManager manager:
                    children = manager.Panes.Cast<FrameworkElement>().Concat(manager.Content is FrameworkElement fe ? new[] { fe } : new FrameworkElement[0]);
                    break;
                case DocumentContentHost host: children = host.Panes; break;
                case SplitPane split: children = split.Panes; break;
                case TabGroupPane group: children = group.Items.OfType<FrameworkElement>(); break;
                default: children = Enumerable.Empty<FrameworkElement>(); break;
            }
            foreach (FrameworkElement child in children.ToList())
            {
                yield return child;
                foreach (FrameworkElement inner in Descendants(child)) yield return inner;
            }
        }

        /// <summary>Removes an element from the pane container holding it.</summary>
        public static void Detach(FrameworkElement element)
        {
            switch (element.Parent)
            {
                case TabGroupPane group: group.Items.Remove(element); break;
                case SplitPane split: split.Panes.Remove(element); break;
                case DocumentContentHost host when element is SplitPane sp: host.Panes.Remove(sp); break;
                case XamDockManager manager when element is SplitPane sp: manager.Panes.Remove(sp); break;
            }
        }
    }
}

namespace Infragistics.Windows.DockManager.Dragging
{
    /// <summary>What dropping a dragged pane would do.</summary>
    public abstract class PaneDragAction
    {
        protected PaneDragAction(ContentPane pane)
        {
            Pane = pane;
        }

        public ContentPane Pane { get; }
    }

    public class MoveWindowAction : PaneDragAction
    {
        public MoveWindowAction(ContentPane pane, Point newLocation) : base(pane) { NewLocation = newLocation; }
        public Point NewLocation { get; }
    }

    public class AddToGroupAction : PaneDragAction
    {
        public AddToGroupAction(ContentPane pane, FrameworkElement group, int index) : base(pane) { Group = group; Index = index; }
        public FrameworkElement Group { get; }
        public int Index { get; }
    }

    public class NewRootPaneAction : PaneDragAction
    {
        public NewRootPaneAction(ContentPane pane, InitialPaneLocation location) : base(pane) { Location = location; }
        public InitialPaneLocation Location { get; }
    }

    public class FloatPaneAction : PaneDragAction
    {
        public FloatPaneAction(ContentPane pane, Point location) : base(pane) { Location = location; }
        public Point Location { get; }
    }
}

namespace Infragistics.Windows.DockManager.Events
{
    public class PaneClosingEventArgs : Infragistics.Windows.Controls.Events.CancelableRoutedEventArgs
    {
    }

    public class PaneClosedEventArgs : RoutedEventArgs
    {
    }

    public class PaneOptionsMenuOpeningEventArgs : RoutedEventArgs
    {
        public PaneOptionsMenuOpeningEventArgs(ItemCollection items) { Items = items; }
        public ItemCollection Items { get; }
    }

    public class PaneToolWindowEventArgs : RoutedEventArgs
    {
        public PaneToolWindowEventArgs(PaneToolWindow window) { Window = window; }
        public PaneToolWindow Window { get; }
    }

    public class InitializePaneContentEventArgs : RoutedEventArgs
    {
        public InitializePaneContentEventArgs(ContentPane newPane) { NewPane = newPane; }
        public ContentPane NewPane { get; }
    }

    public class PaneDragStartingEventArgs : Infragistics.Windows.Controls.Events.CancelableRoutedEventArgs
    {
        public PaneDragStartingEventArgs(IList<ContentPane> panes) { Panes = new ReadOnlyCollection<ContentPane>(panes ?? new List<ContentPane>()); }
        public ReadOnlyCollection<ContentPane> Panes { get; }
    }

    public class PaneDragOverEventArgs : RoutedEventArgs
    {
        public PaneDragOverEventArgs(PaneDragAction dragAction) { DragAction = dragAction; }
        public PaneDragAction DragAction { get; }
        public bool IsValidDragAction { get; set; } = true;
        public Cursor Cursor { get; set; }
    }

    public class PaneDragEndedEventArgs : RoutedEventArgs
    {
        public PaneDragEndedEventArgs(IList<ContentPane> panes) { Panes = new ReadOnlyCollection<ContentPane>(panes ?? new List<ContentPane>()); }
        public ReadOnlyCollection<ContentPane> Panes { get; }
    }
}

namespace Infragistics.Windows.DockManager.Layouts
{
    /// <summary>One pane as written in a saved layout.</summary>
    public class PaneLayoutInfo
    {
        public string Name { get; set; }
        public string SerializationId { get; set; }
        public PaneLocation Location { get; set; }
    }
}
