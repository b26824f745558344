// Stands in for the Infragistics WPF v21.2 Ribbon library: the ribbon, its window, tabs, groups and tools.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Infragistics.Windows.Ribbon.Events;
using Infragistics.Windows.Ribbon.Internal;

namespace Infragistics.Windows.Ribbon
{
    /// <summary>
    /// Builds a minimal WPF ribbon out of stock controls: XamRibbon's template docks the quick
    /// access toolbar above a TabControl bound two-way to Tabs and SelectedTab, each RibbonTabItem
    /// lays its RibbonGroups side by side in a horizontal StackPanel, and each group stacks its
    /// tools in columns. Tools are found by walking down the logical tree, and a tool's container
    /// is found by walking up the logical tree, falling back to the visual tree, which is why the
    /// ribbon adds its tabs, application menu and toolbar as logical children. The quick access
    /// toolbar shows QatPlaceholderTool clones that bind to, and forward clicks to, the ribbon tool
    /// with the same Id.
    /// </summary>
    public enum ToolLocation { Unknown, Ribbon, QuickAccessToolbar, ApplicationMenu, ApplicationMenuFooterToolbar, ApplicationMenuRecentItems, ApplicationMenuSubMenu, Menu }
    public enum RibbonToolSizingMode { ImageOnly, ImageAndTextNormal, ImageAndTextLarge }

    /// <summary>A tool that can sit in a ribbon group, a menu or the quick access toolbar.</summary>
    public interface IRibbonTool
    {
        RibbonToolProxy ToolProxy { get; }
    }

    /// <summary>Attached properties shared by all tools.</summary>
    public static class RibbonToolHelper
    {
        public static readonly DependencyProperty IdProperty = DependencyProperty.RegisterAttached("Id", typeof(string), typeof(RibbonToolHelper), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.RegisterAttached("Caption", typeof(string), typeof(RibbonToolHelper), new FrameworkPropertyMetadata(null, OnCaptionChanged));
        public static readonly DependencyProperty KeyTipProperty = DependencyProperty.RegisterAttached("KeyTip", typeof(string), typeof(RibbonToolHelper), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty SmallImageProperty = DependencyProperty.RegisterAttached("SmallImage", typeof(ImageSource), typeof(RibbonToolHelper), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty LargeImageProperty = DependencyProperty.RegisterAttached("LargeImage", typeof(ImageSource), typeof(RibbonToolHelper), new FrameworkPropertyMetadata(null));
        private static readonly DependencyPropertyKey HasCaptionPropertyKey = DependencyProperty.RegisterAttachedReadOnly("HasCaption", typeof(bool), typeof(RibbonToolHelper), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty HasCaptionProperty = HasCaptionPropertyKey.DependencyProperty;

        public static string GetId(DependencyObject d) => (string)d.GetValue(IdProperty);
        public static void SetId(DependencyObject d, string value) => d.SetValue(IdProperty, value);
        public static string GetCaption(DependencyObject d) => (string)d.GetValue(CaptionProperty);
        public static void SetCaption(DependencyObject d, string value) => d.SetValue(CaptionProperty, value);
        public static string GetKeyTip(DependencyObject d) => (string)d.GetValue(KeyTipProperty);
        public static void SetKeyTip(DependencyObject d, string value) => d.SetValue(KeyTipProperty, value);
        public static ImageSource GetSmallImage(DependencyObject d) => (ImageSource)d.GetValue(SmallImageProperty);
        public static void SetSmallImage(DependencyObject d, ImageSource value) => d.SetValue(SmallImageProperty, value);
        public static ImageSource GetLargeImage(DependencyObject d) => (ImageSource)d.GetValue(LargeImageProperty);
        public static void SetLargeImage(DependencyObject d, ImageSource value) => d.SetValue(LargeImageProperty, value);
        public static bool GetHasCaption(DependencyObject d) => (bool)d.GetValue(HasCaptionProperty);

        private static void OnCaptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => d.SetValue(HasCaptionPropertyKey, !string.IsNullOrEmpty((string)e.NewValue));
    }

    /// <summary>A group of tools on a ribbon tab, laid out in columns.</summary>
    public class RibbonGroup : ItemsControl
    {
        private static readonly ItemsPanelTemplate ColumnsPanel = CreatePanel();

        public RibbonGroup()
        {
            ItemsPanel = ColumnsPanel;
        }

        private static ItemsPanelTemplate CreatePanel()
        {
            var panel = new FrameworkElementFactory(typeof(ToolColumns));
            panel.SetValue(WrapPanel.OrientationProperty, Orientation.Vertical);
            var template = new ItemsPanelTemplate(panel);
            template.Seal();
            return template;
        }

        /// <summary>
        /// The group's tools top to bottom in columns. Given no height to fill (the window's ribbon row sizes
        /// to the ribbon), a column is three tools high, or as high as the group's tallest other item.
        /// </summary>
        internal sealed class ToolColumns : WrapPanel
        {
            private double columnHeight = double.PositiveInfinity;

            protected override Size MeasureOverride(Size constraint)
            {
                columnHeight = constraint.Height;
                if (double.IsPositiveInfinity(columnHeight))
                {
                    base.MeasureOverride(constraint);
                    double tool = 0, other = 0;
                    foreach (UIElement child in InternalChildren)
                    {
                        if (child is IRibbonTool) tool = Math.Max(tool, child.DesiredSize.Height);
                        else other = Math.Max(other, child.DesiredSize.Height);
                    }
                    columnHeight = Math.Max(3 * tool, other);
                }
                return base.MeasureOverride(new Size(constraint.Width, columnHeight));
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                base.ArrangeOverride(new Size(finalSize.Width, Math.Min(finalSize.Height, columnHeight)));
                return finalSize;
            }
        }

        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(RibbonGroup));
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(RibbonGroup));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(RibbonGroup));
        /// <summary>
        /// These sizes are stored, but no layout code in this stub reads them, unlike Infragistics,
        /// where they bound how large and how small a tool is drawn as the group resizes.
        /// </summary>
        public static readonly DependencyProperty MaximumSizeProperty = DependencyProperty.RegisterAttached("MaximumSize", typeof(RibbonToolSizingMode), typeof(RibbonGroup), new FrameworkPropertyMetadata(RibbonToolSizingMode.ImageAndTextLarge));
        public static readonly DependencyProperty MinimumSizeProperty = DependencyProperty.RegisterAttached("MinimumSize", typeof(RibbonToolSizingMode), typeof(RibbonGroup), new FrameworkPropertyMetadata(RibbonToolSizingMode.ImageOnly));

        public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public string Id { get => (string)GetValue(IdProperty); set => SetValue(IdProperty, value); }
        public string KeyTip { get => (string)GetValue(KeyTipProperty); set => SetValue(KeyTipProperty, value); }

        public static RibbonToolSizingMode GetMaximumSize(DependencyObject d) => (RibbonToolSizingMode)d.GetValue(MaximumSizeProperty);
        public static void SetMaximumSize(DependencyObject d, RibbonToolSizingMode value) => d.SetValue(MaximumSizeProperty, value);
        public static RibbonToolSizingMode GetMinimumSize(DependencyObject d) => (RibbonToolSizingMode)d.GetValue(MinimumSizeProperty);
        public static void SetMinimumSize(DependencyObject d, RibbonToolSizingMode value) => d.SetValue(MinimumSizeProperty, value);
    }

    /// <summary>A tab of the ribbon, holding ribbon groups.</summary>
    public class RibbonTabItem : TabItem
    {
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(RibbonTabItem));

        public RibbonTabItem()
        {
            RibbonGroups = new ObservableCollection<RibbonGroup>();
            RibbonGroups.CollectionChanged += (s, e) =>
            {
                var panel = Content as StackPanel;
                if (panel == null) { panel = new StackPanel { Orientation = Orientation.Horizontal }; Content = panel; }
                panel.Children.Clear();
                foreach (RibbonGroup group in RibbonGroups) panel.Children.Add(group);
            };
        }

        public string KeyTip { get => (string)GetValue(KeyTipProperty); set => SetValue(KeyTipProperty, value); }

        public ObservableCollection<RibbonGroup> RibbonGroups { get; }

        public XamRibbon Ribbon => XamRibbon.FindRibbon(this);
    }

    /// <summary>The tools pinned above (or below) the ribbon, in a row.</summary>
    public class QuickAccessToolbar : ItemsControl
    {
        private static readonly ItemsPanelTemplate RowPanel = CreatePanel();

        public QuickAccessToolbar()
        {
            ItemsPanel = RowPanel;
        }

        private static ItemsPanelTemplate CreatePanel()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var template = new ItemsPanelTemplate(panel);
            template.Seal();
            return template;
        }

        public static readonly RoutedEvent QuickCustomizeMenuOpeningEvent = EventManager.RegisterRoutedEvent("QuickCustomizeMenuOpening", RoutingStrategy.Bubble, typeof(EventHandler<ToolOpeningEventArgs>), typeof(QuickAccessToolbar));

        public event EventHandler<ToolOpeningEventArgs> QuickCustomizeMenuOpening { add => AddHandler(QuickCustomizeMenuOpeningEvent, value); remove => RemoveHandler(QuickCustomizeMenuOpeningEvent, value); }

    }

    /// <summary>
    /// Stands in the quick access toolbar for the ribbon tool whose Id is TargetId, showing a clone of it
    /// that runs the tool's command and raises its Click.
    /// </summary>
    public class QatPlaceholderTool : ContentControl
    {
        public static readonly DependencyProperty TargetIdProperty = DependencyProperty.Register("TargetId", typeof(string), typeof(QatPlaceholderTool));

        public QatPlaceholderTool()
        {
            Loaded += (s, e) => ShowTarget();
        }

        public QatPlaceholderTool(string targetId) : this()
        {
            TargetId = targetId;
        }

        private void ShowTarget()
        {
            FrameworkElement target = Target;
            if (Content != null || target == null) return;
            FrameworkElement clone = ((IRibbonTool)target).ToolProxy.Clone(target);
            if (target is ButtonBase && clone is ButtonBase button)
            {
                foreach (DependencyProperty property in new[] { ContentProperty, ButtonBase.CommandProperty, ButtonBase.CommandParameterProperty })
                    button.SetBinding(property, new Binding(property.Name) { Source = target });
                button.Click += (s, e) => target.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, target));
            }
            Content = clone;
        }

        public string TargetId { get => (string)GetValue(TargetIdProperty); set => SetValue(TargetIdProperty, value); }

        /// <summary>The ribbon tool this placeholder stands for.</summary>
        public FrameworkElement Target => XamRibbon.FindRibbon(this)?.FindTool(TargetId);
    }

    /// <summary>The ribbon: tabs of groups of tools, an application menu and a quick access toolbar.</summary>
    [ContentProperty("Tabs")]
    public class XamRibbon : Control
    {
        public static readonly DependencyProperty SelectedTabProperty = DependencyProperty.Register("SelectedTab", typeof(RibbonTabItem), typeof(XamRibbon), new FrameworkPropertyMetadata(null, OnSelectedTabChanged));
        public static readonly DependencyProperty ApplicationMenuProperty = DependencyProperty.Register("ApplicationMenu", typeof(ApplicationMenu), typeof(XamRibbon), new FrameworkPropertyMetadata(null, OnChildChanged));
        public static readonly DependencyProperty QuickAccessToolbarProperty = DependencyProperty.Register("QuickAccessToolbar", typeof(QuickAccessToolbar), typeof(XamRibbon), new FrameworkPropertyMetadata(null, OnChildChanged));
        /// <summary>
        /// Nothing in this stub reads IsMinimized, so the groups of the selected tab stay shown; in
        /// Infragistics a minimized ribbon hides its groups until a tab is clicked.
        /// </summary>
        public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register("IsMinimized", typeof(bool), typeof(XamRibbon));
        public static readonly RoutedEvent RibbonTabItemSelectedEvent = EventManager.RegisterRoutedEvent("RibbonTabItemSelected", RoutingStrategy.Bubble, typeof(EventHandler<RibbonTabItemSelectedEventArgs>), typeof(XamRibbon));

        /// <summary>The quick access toolbar above the tabs; the selected tab shows its groups.</summary>
        private static readonly ControlTemplate RibbonTemplate = CreateTemplate();

        private static ControlTemplate CreateTemplate()
        {
            // This template shows no application menu and always docks the toolbar on top, while
            // Infragistics renders an application menu button and can place the toolbar below the
            // ribbon.
            var toolbar = new FrameworkElementFactory(typeof(ContentPresenter));
            toolbar.SetValue(DockPanel.DockProperty, Dock.Top);
            toolbar.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(QuickAccessToolbar)) { RelativeSource = RelativeSource.TemplatedParent });
            var tabs = new FrameworkElementFactory(typeof(TabControl));
            tabs.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(Tabs)) { RelativeSource = RelativeSource.TemplatedParent });
            tabs.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(SelectedTab)) { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.SetValue(ClipToBoundsProperty, true);
            panel.AppendChild(toolbar);
            panel.AppendChild(tabs);
            var template = new ControlTemplate(typeof(XamRibbon)) { VisualTree = panel };
            template.Seal();
            return template;
        }

        public XamRibbon()
        {
            Template = RibbonTemplate;
            Tabs = new ObservableCollection<RibbonTabItem>();
            Tabs.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (RibbonTabItem old in e.OldItems) RemoveLogicalChild(old);
                if (e.NewItems != null) foreach (RibbonTabItem added in e.NewItems) AddLogicalChild(added);
                if (SelectedTab == null || !Tabs.Contains(SelectedTab)) SelectedTab = Tabs.FirstOrDefault(t => t.Visibility == Visibility.Visible);
            };
        }

        public ObservableCollection<RibbonTabItem> Tabs { get; }

        public RibbonTabItem SelectedTab { get => (RibbonTabItem)GetValue(SelectedTabProperty); set => SetValue(SelectedTabProperty, value); }
        public ApplicationMenu ApplicationMenu { get => (ApplicationMenu)GetValue(ApplicationMenuProperty); set => SetValue(ApplicationMenuProperty, value); }
        public QuickAccessToolbar QuickAccessToolbar { get => (QuickAccessToolbar)GetValue(QuickAccessToolbarProperty); set => SetValue(QuickAccessToolbarProperty, value); }
        public bool IsMinimized { get => (bool)GetValue(IsMinimizedProperty); set => SetValue(IsMinimizedProperty, value); }

        public event EventHandler<RibbonTabItemSelectedEventArgs> RibbonTabItemSelected { add => AddHandler(RibbonTabItemSelectedEvent, value); remove => RemoveHandler(RibbonTabItemSelectedEvent, value); }

        protected override System.Collections.IEnumerator LogicalChildren
            => Tabs.Cast<object>().Concat(new object[] { ApplicationMenu, QuickAccessToolbar }.Where(o => o != null)).ToList().GetEnumerator();

        /// <summary>Where a tool sits: in a ribbon group, the quick access toolbar, the application menu or a menu.</summary>
        public static ToolLocation GetLocation(DependencyObject tool)
        {
            // This walk never returns ApplicationMenuFooterToolbar, ApplicationMenuRecentItems or
            // ApplicationMenuSubMenu, which Infragistics reports for tools in those parts of the
            // application menu.
            for (DependencyObject current = Parent(tool); current != null; current = Parent(current))
            {
                switch (current)
                {
                    case QuickAccessToolbar _: return ToolLocation.QuickAccessToolbar;
                    case RibbonGroup _: return ToolLocation.Ribbon;
                    case ApplicationMenu _: return ToolLocation.ApplicationMenu;
                    case MenuToolBase _: return ToolLocation.Menu;
                    case XamRibbon _: return ToolLocation.Unknown;
                }
            }
            return ToolLocation.Unknown;
        }

        /// <summary>For a tool shown in the quick access toolbar, the ribbon tool with the same Id; otherwise the tool itself.</summary>
        public static FrameworkElement GetOriginalTool(FrameworkElement tool)
        {
            if (tool == null || GetLocation(tool) != ToolLocation.QuickAccessToolbar) return tool;
            string id = tool is QatPlaceholderTool placeholder ? placeholder.TargetId : RibbonToolHelper.GetId(tool);
            return FindRibbon(tool)?.FindTool(id, ToolLocation.Ribbon) ?? tool;
        }

        internal static XamRibbon FindRibbon(DependencyObject d)
        {
            for (DependencyObject current = d; current != null; current = Parent(current))
                if (current is XamRibbon ribbon) return ribbon;
            return null;
        }

        /// <summary>The first tool with the given Id (in the given location, if one is named).</summary>
        internal FrameworkElement FindTool(string id, ToolLocation? location = null)
        {
            if (string.IsNullOrEmpty(id)) return null;
            foreach (FrameworkElement element in Walk(this))
                if (element is IRibbonTool && RibbonToolHelper.GetId(element) == id && (location == null || GetLocation(element) == location))
                    return element;
            return null;
        }

        private static System.Collections.Generic.IEnumerable<FrameworkElement> Walk(DependencyObject parent)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                if (!(child is DependencyObject d)) continue;
                if (child is FrameworkElement fe) yield return fe;
                foreach (FrameworkElement inner in Walk(d)) yield return inner;
            }
        }

        private static DependencyObject Parent(DependencyObject d)
            => LogicalTreeHelper.GetParent(d) ?? (d is Visual ? VisualTreeHelper.GetParent(d) : null);

        private static void OnChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ribbon = (XamRibbon)d;
            if (e.OldValue != null) ribbon.RemoveLogicalChild(e.OldValue);
            if (e.NewValue != null) ribbon.AddLogicalChild(e.NewValue);
        }

        private static void OnSelectedTabChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ribbon = (XamRibbon)d;
            if (e.OldValue is RibbonTabItem old) old.IsSelected = false;
            if (e.NewValue is RibbonTabItem tab) tab.IsSelected = true;
            ribbon.RaiseEvent(new RibbonTabItemSelectedEventArgs((RibbonTabItem)e.NewValue, (RibbonTabItem)e.OldValue) { RoutedEvent = RibbonTabItemSelectedEvent, Source = ribbon });
        }
    }

    /// <summary>Window whose top area is a ribbon.</summary>
    public class XamRibbonWindow : Window
    {
        /// <summary>The ribbon shown by the window: the one of its content host, else the first in its visual tree.</summary>
        public XamRibbon Ribbon => (Content as RibbonWindowContentHost)?.Ribbon ?? (XamRibbon)Infragistics.Windows.Utilities.GetDescendantFromType(this, typeof(XamRibbon), true);
    }

    /// <summary>Content of a XamRibbonWindow: a ribbon above the window's content.</summary>
    public class RibbonWindowContentHost : ContentControl
    {
        /// <summary>
        /// With no template of its own, this host displays only its Content; the Ribbon and
        /// StatusBar set here are stored but not shown, whereas Infragistics lays out the ribbon
        /// above the content and the status bar below it.
        /// </summary>
        public static readonly DependencyProperty RibbonProperty = DependencyProperty.Register("Ribbon", typeof(XamRibbon), typeof(RibbonWindowContentHost));
        public static readonly DependencyProperty StatusBarProperty = DependencyProperty.Register("StatusBar", typeof(object), typeof(RibbonWindowContentHost));

        public XamRibbon Ribbon { get => (XamRibbon)GetValue(RibbonProperty); set => SetValue(RibbonProperty, value); }
        public object StatusBar { get => GetValue(StatusBarProperty); set => SetValue(StatusBarProperty, value); }
    }

    public class RibbonContextMenu : ContextMenu
    {
    }
}

namespace Infragistics.Windows.Ribbon.Internal
{
    /// <summary>Lets the ribbon clone a tool (for the quick access toolbar) and read its common properties.</summary>
    public abstract class RibbonToolProxy
    {
        /// <summary>A new tool of the same type with the same Id, caption, key tip and images.</summary>
        public virtual FrameworkElement Clone(FrameworkElement sourceTool)
        {
            var clone = (FrameworkElement)Activator.CreateInstance(sourceTool.GetType());
            foreach (DependencyProperty property in new[] { RibbonToolHelper.IdProperty, RibbonToolHelper.CaptionProperty, RibbonToolHelper.KeyTipProperty, RibbonToolHelper.SmallImageProperty, RibbonToolHelper.LargeImageProperty })
            {
                object value = sourceTool.ReadLocalValue(property);
                if (value != DependencyProperty.UnsetValue) clone.SetValue(property, value);
            }
            return clone;
        }

        public virtual string GetId(FrameworkElement tool) => RibbonToolHelper.GetId(tool);
        public virtual string GetCaption(FrameworkElement tool) => RibbonToolHelper.GetCaption(tool);
        public virtual string GetKeyTip(FrameworkElement tool) => RibbonToolHelper.GetKeyTip(tool);
    }

    public abstract class RibbonToolProxy<T> : RibbonToolProxy where T : FrameworkElement
    {
        public virtual T Clone(T sourceTool) => (T)base.Clone(sourceTool);
    }
}

namespace Infragistics.Windows.Ribbon.Events
{
    public class ToolOpeningEventArgs : RoutedEventArgs
    {
        public ToolOpeningEventArgs(FrameworkElement tool) { Tool = tool; }
        public FrameworkElement Tool { get; }
    }

    public class RibbonTabItemSelectedEventArgs : RoutedEventArgs
    {
        public RibbonTabItemSelectedEventArgs(RibbonTabItem newSelectedRibbonTabItem, RibbonTabItem previousSelectedRibbonTabItem)
        {
            NewSelectedRibbonTabItem = newSelectedRibbonTabItem;
            PreviousSelectedRibbonTabItem = previousSelectedRibbonTabItem;
        }

        public RibbonTabItem NewSelectedRibbonTabItem { get; }
        public RibbonTabItem PreviousSelectedRibbonTabItem { get; }
    }
}
