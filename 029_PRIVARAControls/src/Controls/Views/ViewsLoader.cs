/*
 * Keeps named docking layouts ("views") for an Infragistics XamDockManager, and can build, save,
 * restore, export and import them. A ViewDockLayout holds a tree of DockPaneInfo nodes (split
 * panes, tab groups and content panes), with root lists for docked or floating panes and for the
 * document host. A tree comes from one of three sources: the hard-coded Create*View builders, a
 * walk over the live dock manager in SaveCurrentViewDockLayout, or XML read by LoadViewDockLayout.
 * To save, the tree is flattened into a list of FlatDockLayoutItem records that link to their
 * parents by name, and loading rebuilds the tree by resolving those names. Static state is shared
 * by every caller: the DockLayouts cache keyed by view name, the UnpinnedPanes width list, and the
 * classic-view flag and tab groups that ClearClassicView, FixClassicView and DockClassicPane pass
 * between them.
 */
using Infragistics.Windows.DockManager;
using Infragistics.Windows.Ribbon;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Controls.Controls.Views
{
    public static class ViewsLoader
    {
        /// <summary>
        /// One named layout. Its tree roots are Panes (outside the document host) and Documents
        /// (inside it). ContentPanes is a flat index of content nodes at any depth. CachedContent
        /// and CachedContainers hold live UI objects; Save writes neither of them, because only the
        /// name and the tree reach the flat form.
        /// </summary>
        public class ViewDockLayout
        {
            #region Constructors
            /// <summary>
            /// Every list is created here, so Panes, Documents, ContentPanes and CachedContent are
            /// never null. CachedContainers stays null until AddExistingContainer first runs.
            /// </summary>
            public ViewDockLayout(string name)
            {
                Name = name;
                Panes = new List<DockPaneInfo>();
                Documents = new List<DockPaneInfo>();
                ContentPanes = new List<DockContentPaneInfo>();
                CachedContent = new List<CachedContentItem>();
            }
            #endregion
            /// <summary>
            /// Set only by the constructor. RenameView moves the layout to a new dictionary key and
            /// leaves this value as it was.
            /// </summary>
            public string Name
            {
                get;
            }
            /// <summary>
            /// Root nodes outside the document host, in the order AddPane received them.
            /// CreateClassicView reads this list by position, so it depends on that order.
            /// </summary>
            public List<DockPaneInfo> Panes
            {
                get;
            }
            /// <summary>
            /// Root nodes hosted in the document area. AddPane puts a root here only when
            /// isDocument is true.
            /// </summary>
            public List<DockPaneInfo> Documents
            {
                get;
            }
            /// <summary>
            /// Every content node in the layout, whatever its depth, in the order it was added.
            /// AddPane fills it for built or captured layouts, and FlattenedLayoutToDockLayout
            /// fills it for restored ones.
            /// </summary>
            public List<DockContentPaneInfo> ContentPanes
            {
                get;
            }
            /// <summary>
            /// Searched by GetMatchingContentItem using id and form type. It is emptied in place,
            /// not replaced, by ClearCachedContentAndContainers.
            /// </summary>
            public List<CachedContentItem> CachedContent
            {
                get;
            }
            /// <summary>
            /// Created lazily by AddExistingContainer and reset to null by
            /// ClearCachedContentAndContainers, so readers must allow for null.
            /// </summary>
            public Dictionary<string, FrameworkElement> CachedContainers
            {
                get;
                set;
            }
            /// <summary>
            /// Flattens the tree and serializes it with XmlSerializer into an XML string that
            /// LoadViewDockLayout can read back. Any exception during flattening or serializing is
            /// swallowed, and the method then returns an empty string, so callers must treat "" as
            /// failure.
            /// </summary>
            public string Save()
            {
                try
                {
                    FlatDockLayout flatLayout = GetFlattenedViewLayout();
                    // FromTypes returns one serializer per type passed in. Only FlatDockLayout is
                    // passed, so index 0 is its serializer.
                    XmlSerializer xmlSerializer = XmlSerializer.FromTypes(new[] { flatLayout.GetType() })[0];
                    using (StringWriter writer = new StringWriter())
                    {
                        xmlSerializer.Serialize(writer, flatLayout);
                        return writer.ToString();
                    }
                }
                catch
                {
                }
                // Reached only when the try block threw.
                return string.Empty;
            }
            
            /// <summary>
            /// Builds the flat list in pre-order. A "RootDocuments" marker item comes first, then
            /// every document subtree, then a "RootPanes" marker, then every pane subtree. Version
            /// is never assigned here, so it serializes as 0.
            /// </summary>
            private FlatDockLayout GetFlattenedViewLayout()
            {
                FlatDockLayout flatLayout = new FlatDockLayout
                {
                    Name = Name,
                    LayoutItems = new List<FlatDockLayoutItem>()
                };
                //Add our root-level documents
                flatLayout.LayoutItems.Add(new FlatDockLayoutItem { NameType = "RootDocuments" });
                // Each root document gets ParentName "RootDocuments", which the loader maps back
                // to the Documents list.
                foreach (var documentInfo in Documents)
                {
                    GetFlattenedViewLayout(documentInfo, "RootDocuments", flatLayout);
                }
                //Add our root-level panes
                flatLayout.LayoutItems.Add(new FlatDockLayoutItem { NameType = "RootPanes" });
                // Each root pane gets ParentName "RootPanes", which the loader maps back to the
                // Panes list.
                foreach (var paneInfo in Panes)
                {
                    GetFlattenedViewLayout(paneInfo, "RootPanes", flatLayout);
                }
                return flatLayout;
            }

            /// <summary>
            /// Emits one item for this node, then recurses into its children using this node's Name
            /// as their ParentName. A parent therefore always comes before its children in the
            /// list. FlattenedLayoutToDockLayout relies on this, because it can only attach an item
            /// to a parent it has already read.
            /// </summary>
            private void GetFlattenedViewLayout(DockPaneInfo dockPane, string parentName, FlatDockLayout dockLayout)
            {
                if (dockPane is DockSplitPaneInfo)
                {
                    DockSplitPaneInfo paneInfo = (DockSplitPaneInfo)dockPane;
                    FlatDockLayoutItem item = new FlatDockLayoutItem
                    {
                        NameType = paneInfo.Name,
                        IsSplitPaneItem = true,
                        ParentName = parentName,
                        Width = paneInfo.Width,
                        Height = paneInfo.Height,
                    };
                    // A null orientation leaves SplitterOrientationIsVertical null, and the loader
                    // then restores no orientation.
                    if (paneInfo.SplitterOrientation != null)
                        item.SplitterOrientationIsVertical = paneInfo.SplitterOrientation.Value == Orientation.Vertical;
                    // The enum is stored by its name through ToString, and the loader turns it
                    // back with Enum.TryParse.
                    if (paneInfo.Location != null)
                        item.Location = paneInfo.Location.Value.ToString();
                    // For floating panes Position is the floating location. For docked panes
                    // SaveViewDockLayoutSplitPane stores the relative size in it, so these two
                    // fields carry whichever of the two was captured.
                    if (paneInfo.Position != null)
                    {
                        item.PositionLeft = paneInfo.Position.Value.X;
                        item.PositionTop = paneInfo.Position.Value.Y;
                    }
                    dockLayout.LayoutItems.Add(item);
                }
                else if (dockPane is DockTabGroupPaneInfo)
                {
                    DockTabGroupPaneInfo paneInfo = (DockTabGroupPaneInfo)dockPane;
                    FlatDockLayoutItem item = new FlatDockLayoutItem
                    {
                        NameType = paneInfo.Name,
                        IsTabGroupItem = true,
                        ParentName = parentName,
                        SelectedIndex = paneInfo.SelectedIndex,
                    };
                    if (paneInfo.Position != null)
                    {
                        item.PositionLeft = paneInfo.Position.Value.X;
                        item.PositionTop = paneInfo.Position.Value.Y;
                    }
                    dockLayout.LayoutItems.Add(item);
                }
                else if (dockPane is DockContentPaneInfo)
                {
                    DockContentPaneInfo paneInfo = (DockContentPaneInfo)dockPane;
                    // FormType is not written. On load it stays null, and IsMatch derives it again
                    // from Name.
                    FlatDockLayoutItem item = new FlatDockLayoutItem
                    {
                        NameType = paneInfo.Name,
                        IsContentItem = true,
                        ParentName = parentName,
                        Id = paneInfo.Id,
                        IsPinned = paneInfo.IsPinned,
                        IsHidden = paneInfo.IsHidden
                    };
                    dockLayout.LayoutItems.Add(item);
                }
                // Children is null for a node that never had a child added, so the null check
                // guards leaf nodes.
                if (dockPane.Children != null)
                {
                    foreach (var child in dockPane.Children)
                    {
                        GetFlattenedViewLayout(child, dockPane.Name, dockLayout);
                    }
                }
            }

            /// <summary>
            /// Creates a split-pane node and attaches it through AddPane. isDocument matters only
            /// when parent is null, where true places the node in Documents instead of Panes. The
            /// default position, new Point?(), is simply null.
            /// </summary>
            public DockSplitPaneInfo AddSplitPane(DockPaneInfo parent, string name, double? width = null, double? height = null,
                Orientation? orientation = null, InitialPaneLocation? location = null, Point? position = new Point?(), bool? isDocument = null)
            {
                DockSplitPaneInfo info = new DockSplitPaneInfo
                {
                    Name            = name,
                    Width           = width,
                    Height          = height,
                    SplitterOrientation   = orientation,
                    Location        = location,
                    Position        = position
                };
                AddPane(parent, info, isDocument);
                return info;
            }
            /// <summary>
            /// Tab groups are attached without isDocument, so a tab group added at root level
            /// always goes to Panes.
            /// </summary>
            public DockTabGroupPaneInfo AddTabGroup(DockPaneInfo parent, string name, int selectedIndex = 0, Point? position = new Point?())
            {
                DockTabGroupPaneInfo info = new DockTabGroupPaneInfo
                {
                    Name            = name,
                    SelectedIndex   = selectedIndex,
                    Position        = position
                };
                AddPane(parent, info);
                return info;
            }
            /// <summary>
            /// Derives FormType from the name: "Form" gives NonGraph, "Tranche" gives Tranche and
            /// "Graph" gives Graph. Any other name, such as "CaseListDock", leaves it null. This is
            /// the same mapping IsMatch uses, and the reverse of the naming in
            /// SaveViewDockLayoutContentPane.
            /// </summary>
            public DockContentPaneInfo AddContentPane(DockPaneInfo parent, string name, int id, bool isPinned = true, bool isHidden = false)
            {
                FormTypeEnum? type = null;
                switch (name)
                {
                    case "Form":
                        type = FormTypeEnum.NonGraph;
                        break;
                    case "Tranche":
                        type = FormTypeEnum.Tranche;
                        break;
                    case "Graph":
                        type = FormTypeEnum.Graph;
                        break;
                }

                DockContentPaneInfo info = new DockContentPaneInfo
                {
                    Name        = name,
                    Id          = id,
                    FormType    = type,
                    IsPinned    = isPinned,
                    IsHidden    = isHidden
                };
                AddPane(parent, info);
                return info;
            }
            /// <summary>
            /// Returns the first cached item whose Id and FormType both match, or null when there
            /// is none.
            /// </summary>
            public CachedContentItem GetMatchingContentItem(int id, FormTypeEnum formType)
            {
                if (CachedContent == null)
                    return null;
                return CachedContent.FirstOrDefault(c => c.Id == id && c.FormType == formType);
            }
            /// <summary>
            /// Returns null when no container cache exists yet or the name is not a key. A null
            /// name throws from ContainsKey once the dictionary exists.
            /// </summary>
            public FrameworkElement GetCurrentContainer(string name)
            {
                if (CachedContainers == null || !CachedContainers.ContainsKey(name))
                    return null;
                return CachedContainers[name];
            }
            /// <summary>
            /// Inserts or replaces the container stored under the name, creating the dictionary on
            /// first use. A later call with the same name overwrites the earlier container.
            /// </summary>
            public void AddExistingContainer(string name, FrameworkElement container)
            {
                if (CachedContainers == null)
                    CachedContainers = new Dictionary<string, FrameworkElement>();
                if (CachedContainers.ContainsKey(name))
                {
                    if (CachedContainers[name] != container)
                        CachedContainers[name] = container;
                }
                else
                {
                    CachedContainers.Add(name, container);
                }
            }
            /// <summary>
            /// Drops only the cached UI objects and leaves the pane tree untouched.
            /// CachedContainers goes back to null, so the next AddExistingContainer creates a new
            /// dictionary.
            /// </summary>
            public void ClearCachedContentAndContainers()
            {
                CachedContent.Clear();
                CachedContainers = null;
            }

            /// <summary>
            /// Root nodes go to Documents when isDocument is true, and to Panes when it is false or
            /// null. Other nodes are appended to the parent's Children, which is created on demand,
            /// and get a Parent back-link. Parent is set only here, so trees rebuilt from XML have
            /// null Parent links. Content nodes are also indexed in ContentPanes.
            /// </summary>
            private void AddPane(DockPaneInfo parent, DockPaneInfo pane, bool? isDocument = null)
            {
                if (parent == null)
                {
                    if (isDocument != null && (bool)isDocument)
                        Documents.Add(pane);
                    else
                        Panes.Add(pane);
                }
                else
                {
                    if (parent.Children == null)
                        parent.Children = new List<DockPaneInfo>();
                    parent.Children.Add(pane);
                    pane.Parent = parent;
                }
                if (pane is DockContentPaneInfo)
                    ContentPanes.Add(pane as DockContentPaneInfo);
            }
        }
        /// <summary>
        /// A cached UI piece for one form, keyed by Id and FormType. Content, Header and Icon are
        /// untyped, so any object can be stored.
        /// </summary>
        public class CachedContentItem
        {
            public CachedContentItem(int id, FormTypeEnum formType, object content, object header, object icon)
            {
                Id = id;
                FormType = formType;
                Content = content;
                Header = header;
                Icon = icon;
            }
            public int      Id { get; set; }
            public FormTypeEnum FormType { get; set; }
            public object   Content { get; set; }
            public object   Header { get; set; }
            public object   Icon { get; set; }
        }

        /// <summary>
        /// Base node of the layout tree. IsSplitPane, IsTabGroup and IsContentPane are plain
        /// runtime type tests on the concrete subclass.
        /// </summary>
        public abstract class DockPaneInfo
        {
            public string           Name { get; set; }
            public List<DockPaneInfo> Children { get; set; }
            public DockPaneInfo     Parent { get; set; }
            public bool             IsSplitPane
            {
                get { return this is DockSplitPaneInfo; }
            }
            public bool             IsTabGroup
            {
                get { return this is DockTabGroupPaneInfo; }
            }
            public bool             IsContentPane
            {
                get { return this is DockContentPaneInfo; }
            }
            /// <summary>
            /// This means a screen location for floating split panes, and the relative size pair
            /// for docked split panes and tab groups. Null means neither was recorded.
            /// </summary>
            public Point?           Position { get; set; }
        }
        public class DockSplitPaneInfo : DockPaneInfo
        {
            /// <summary>
            /// Null means no explicit size was set. The capture code maps a NaN width or height on
            /// the live pane to null.
            /// </summary>
            public double?          Width { get; set; }
            public double?          Height { get; set; }
            public Orientation?     SplitterOrientation { get; set; }
            public InitialPaneLocation?   Location { get; set; }
        }
        public class DockTabGroupPaneInfo : DockPaneInfo
        {
            public int              SelectedIndex { get; set; }
        }
        /// <summary>
        /// Leaf node for one dockable pane. Id is 0 for panes that are not forms, as every builder
        /// passes it.
        /// </summary>
        public class DockContentPaneInfo : DockPaneInfo
        {
            public FormTypeEnum?    FormType { get; set; }
            public int              Id { get; set; }
            public bool             IsPinned { get; set; }
            public bool             IsHidden { get; set; }
            /// <summary>
            /// Matches this node to a live pane by form type and control id. Nodes restored from
            /// XML have a null FormType, so the type is derived again from Name. A node with no
            /// type, such as "CaseListDock", or a null pane, never matches. For example, Name
            /// "Form" and Id 15 match a pane whose AddedType is NonGraph and whose ControlId is 15.
            /// </summary>
            public bool IsMatch(DockablePane pane)
            {
                if (pane == null)
                    return false;

                FormTypeEnum? type = FormType;
                if (!type.HasValue && !string.IsNullOrEmpty(Name))
                {
                    switch (Name)
                    {
                        case "Form":
                            type = FormTypeEnum.NonGraph;
                            break;
                        case "Tranche":
                            type = FormTypeEnum.Tranche;
                            break;
                        case "Graph":
                            type = FormTypeEnum.Graph;
                            break;
                    }
                }
                // Nodes whose name is not one of the three form names reach this line untyped and
                // cannot match any pane.
                if (!type.HasValue)
                    return false;
                return type.Value == pane.AddedType && Id == pane.ControlId;
            }
        }

        /// <summary>
        /// The XML shape written by ViewDockLayout.Save and read by LoadViewDockLayout. Save leaves
        /// Version at 0.
        /// </summary>
        public class FlatDockLayout
        {
            public string Name
            {
                get;
                set;
            }

            public int Version
            {
                get;
                set;
            }

            public List<FlatDockLayoutItem> LayoutItems
            {
                get;
                set;
            }
        }
        /// <summary>
        /// One record per tree node, linked to its parent by name. In a real node exactly one of
        /// the three Is*Item flags is true. Marker items have none set, and so do any records the
        /// loader skips. Fields that do not apply to a node's kind stay null.
        /// </summary>
        public class FlatDockLayoutItem
        {
            public bool IsContentItem
            {
                get;
                set;
            }
            public bool IsSplitPaneItem
            {
                get;
                set;
            }

            public bool IsTabGroupItem
            {
                get;
                set;
            }

            /// <summary>
            /// The node's Name, or the marker text "RootDocuments" or "RootPanes".
            /// </summary>
            public string NameType
            {
                get;
                set;
            }

            /// <summary>
            /// A root marker name for top-level nodes, otherwise the parent's Name. When several
            /// nodes share a name, the loader attaches to the first one it read.
            /// </summary>
            public string ParentName
            {
                get;
                set;
            }

            /// <summary>
            /// Written only for content items. When it is missing on load, 0 is used.
            /// </summary>
            public int? Id
            {
                get;
                set;
            }

            /// <summary>
            /// When this is missing on load, false is used, even though AddContentPane defaults to
            /// pinned.
            /// </summary>
            public bool? IsPinned
            {
                get;
                set;
            }

            public bool? IsHidden
            {
                get;
                set;
            }

            public int? SelectedIndex
            {
                get;
                set;
            }
            public double? Width
            {
                get;
                set;
            }
            public double? Height
            {
                get;
                set;
            }
            public bool? SplitterOrientationIsVertical
            {
                get;
                set;
            }

            /// <summary>
            /// The name of an InitialPaneLocation value. Text that does not parse is ignored on
            /// load.
            /// </summary>
            public string Location
            {
                get;
                set;
            }

            /// <summary>
            /// Restored only when both PositionLeft and PositionTop are present.
            /// </summary>
            public double? PositionLeft
            {
                get;
                set;
            }
            public double? PositionTop
            {
                get;
                set;
            }
        }
        /// <summary>
        /// The file format written by ExportLayouts and read by ImportLayouts. Export always writes
        /// Version 1.
        /// </summary>
        public class ExportDockLayout
        {
            public int Version
            {
                get;
                set;
            }

            public List<ExportDockLayoutItem> LayoutItems
            {
                get;
                set;
            }
        }
        /// <summary>
        /// One exported user view: its label, whether its protection level is Public, and its
        /// stored view text, copied as is into Data.
        /// </summary>
        public class ExportDockLayoutItem
        {
            public string Name
            {
                get;
                set;
            }
            public bool IsPublic
            {
                get;
                set;
            }
            public string Data
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Keys for the built-in views that GetViewDockLayout can build on demand. Classic is also
        /// compared against the selected view's label in ClearClassicView.
        /// </summary>
        public const string Blank = "Blank";
        public const string Standard = "Standard";
        public const string Laptop = "Laptop";
        public const string Classic = "V2 Classic";
        public const string ADView = "A & D";

        /// <summary>
        /// Set only by ClearClassicView. FixClassicView and DockClassicPane return at once while it
        /// is false.
        /// </summary>
        private static bool _isClassicView = false;
        /// <summary>
        /// Found by FixClassicView in the forms floating window and used by DockClassicPane for
        /// anything that is not a graph. ClearClassicView resets it to null.
        /// </summary>
        private static TabGroupPane _classicViewFormsPane = null;
        /// <summary>
        /// Found by FixClassicView in the graphs floating window and used by DockClassicPane for
        /// graphs.
        /// </summary>
        private static TabGroupPane _classicViewGraphsPane = null;
        /// <summary>
        /// Cache of layouts by view name, shared by every caller. Built-in views are added lazily,
        /// saved captures replace entries, and LoadProjectViews empties it.
        /// </summary>
        public static Dictionary<string, ViewDockLayout> DockLayouts { get; } = new Dictionary<string, ViewDockLayout>();
        /// <summary>
        /// Each entry pairs a split pane with the width it had before AddUnpinnedPaneLayout
        /// collapsed it, so ApplyUnpinnedPanesLayouts can restore it.
        /// </summary>
        private static List<Tuple<SplitPane, double>> UnpinnedPanes { get; } = new List<Tuple<SplitPane, double>>();
        /// <summary>
        /// Returns the cached layout, building a built-in one on first request. An unknown name
        /// that is not cached returns null and adds nothing. A layout saved under a built-in name
        /// such as "Standard" takes precedence, because the key already exists. Repeated calls
        /// return the same instance, so changes to it are shared.
        /// </summary>
        public static ViewDockLayout GetViewDockLayout(string viewName)
        {
            if (!DockLayouts.ContainsKey(viewName))
            {
                switch (viewName)
                {
                    case Blank:
                        DockLayouts.Add(viewName, CreateBlankView());
                        break;
                    case Standard:
                        DockLayouts.Add(viewName, CreateStandardView());
                        break;
                    case Laptop:
                        DockLayouts.Add(viewName, CreateLaptopView());
                        break;
                    case Classic:
                        DockLayouts.Add(viewName, CreateClassicView());
                        break;
                    case ADView:
                        DockLayouts.Add(viewName, CreateADView());
                        break;
                }
            }
            if (!DockLayouts.ContainsKey(viewName))
                return null;
            return DockLayouts[viewName];
        }
        /// <summary>
        /// Does nothing when oldName is absent. The same layout object moves to the new key.
        /// Dictionary.Add throws when newName is already a key.
        /// </summary>
        public static void RenameView(string oldName, string newName)
        {
            if (DockLayouts.ContainsKey(oldName))
            {
                ViewDockLayout layout = DockLayouts[oldName];
                DockLayouts.Remove(oldName);
                DockLayouts.Add(newName, layout);
            }
        }
        /// <summary>
        /// Removing a built-in name only drops the cached copy, and the next GetViewDockLayout call
        /// builds it again.
        /// </summary>
        public static void DeleteView(string name)
        {
            if (DockLayouts.ContainsKey(name))
                DockLayouts.Remove(name);
        }

        /// <summary>
        /// Loads the views again for the current case: the cached layouts are dropped, so each
        /// view is built again from its definition, and the main window loads its selected view.
        /// </summary>
        public static void LoadProjectViews()
        {
            // The main window call is null-conditional, so nothing reloads when there is no
            // current application or its main window does not implement IMainWindow.
            DockLayouts.Clear();
            (Application.Current?.MainWindow as IMainWindow)?.LoadSelectedViewLayout();
        }

        public static void ClearUnpinnedPanesLayouts()
        {
            UnpinnedPanes.Clear();
        }

        /// <summary>
        /// Records the split pane's width, gives that width to the child pane, then shrinks the
        /// split pane to 4 and makes it transparent. For example, a 260-wide split pane becomes 4
        /// wide with a 260-wide child until ApplyUnpinnedPanesLayouts puts 260 back on the split
        /// pane.
        /// </summary>
        public static void AddUnpinnedPaneLayout(SplitPane splitPane, ContentPane childPane)
        {
            UnpinnedPanes.Add(new Tuple<SplitPane, double>(splitPane, splitPane.Width));
            childPane.Width = splitPane.Width;
            splitPane.Width = 4;
            splitPane.Opacity = 0;
        }

        /// <summary>
        /// Undoes every AddUnpinnedPaneLayout call: opacity goes back to 1, the saved width is
        /// restored, and each content child's explicit Width is reset to NaN so it sizes with its
        /// split pane again. The list is cleared afterwards, so each entry is applied only once.
        /// </summary>
        public static void ApplyUnpinnedPanesLayouts()
        {
            foreach (var pane in UnpinnedPanes)
            {
                pane.Item1.Opacity = 1;
                pane.Item1.Width = pane.Item2;
                foreach (FrameworkElement child in pane.Item1.Panes)
                {
                    ContentPane cp = null;
                    // Placeholders are unwrapped to the real ContentPane they stand for. A
                    // placeholder with no pane is left alone.
                    if (child is ContentPanePlaceholder)
                        cp = ((ContentPanePlaceholder)child).Pane;
                    else if (child is ContentPane)
                        cp = (ContentPane)child;
                    if (cp != null && !double.IsNaN(cp.Width))
                        cp.Width = double.NaN;
                }
            }
            UnpinnedPanes.Clear();
        }

        /// <summary>
        /// Captures the live docking state into a new layout. Roots from the dock manager become
        /// Panes and roots from the document host become Documents, and split panes with no content
        /// anywhere below them are skipped. The foreach casts every root item to SplitPane, so both
        /// collections must hold only split panes. The new layout replaces any cached one with the
        /// same name, and its XML is returned, or "" if Save failed.
        /// </summary>
        public static string SaveCurrentViewDockLayout(XamDockManager dockManager, DocumentContentHost documents, string viewName)
        {
            ViewDockLayout layout = new ViewDockLayout(viewName);
            foreach (SplitPane splitPane in dockManager.Panes)
            {
                if (HasContent(splitPane))
                    SaveViewDockLayoutSplitPane(layout, splitPane, null, false);
            }
            foreach (SplitPane splitPane in documents.Panes)
            {
                if (HasContent(splitPane))
                    SaveViewDockLayoutSplitPane(layout, splitPane, null, true);
            }
            // The indexer would also insert, so this branch only makes both cases explicit.
            if (DockLayouts.ContainsKey(viewName))
                DockLayouts[viewName] = layout;
            else
                DockLayouts.Add(viewName, layout);
            return layout.Save();
        }
        /// <summary>
        /// Returns null when the XML is malformed or does not deserialize to a FlatDockLayout. The
        /// result is not added to DockLayouts; that is left to the caller.
        /// </summary>
        public static ViewDockLayout LoadViewDockLayout(string xml)
        {
            FlatDockLayout flatLayout = null;
            try
            {
                XmlSerializer xmlSerializer = XmlSerializer.FromTypes(new[] { typeof(FlatDockLayout) })[0];
                using (StringReader reader = new StringReader(xml))
                {
                    flatLayout = xmlSerializer.Deserialize(reader) as FlatDockLayout;
                }
            }
            catch
            {
                flatLayout = null;
            }

            if (flatLayout == null)
                return null;
            return FlattenedLayoutToDockLayout(flatLayout);
        }
        /// <summary>
        /// Rebuilds the tree in one pass over the flat items. The root markers are skipped. Split
        /// and tab nodes are recorded in nodes so later items can find them by name. Content nodes
        /// are never recorded, so they cannot be parents. An item whose parent name has not
        /// appeared yet is left out of the tree, but a content item is still listed in
        /// ContentPanes. Restored nodes get no Parent link and no FormType.
        /// </summary>
        private static ViewDockLayout  FlattenedLayoutToDockLayout(FlatDockLayout flatLayout)
        {
            List<DockPaneInfo> nodes = new List<DockPaneInfo>();
            ViewDockLayout dockLayout = new ViewDockLayout(flatLayout.Name);
            foreach (FlatDockLayoutItem item in flatLayout.LayoutItems)
            {
                DockPaneInfo pane;
                switch (item.NameType)
                {
                    case "RootDocuments":
                    case "RootPanes":
                        continue;
                }
                pane = null;
                if (item.IsSplitPaneItem)
                {
                    DockSplitPaneInfo paneInfo = new DockSplitPaneInfo
                    {
                        Name = item.NameType,
                        Width = item.Width,
                        Height = item.Height
                    };
                    // true restores Vertical and false restores Horizontal, matching how the
                    // flattener wrote the value.
                    if (item.SplitterOrientationIsVertical != null)
                        paneInfo.SplitterOrientation = (bool)item.SplitterOrientationIsVertical ? Orientation.Vertical : Orientation.Horizontal;
                    if (!string.IsNullOrEmpty(item.Location))
                    {
                        InitialPaneLocation initLocation;
                        // Location stays null when the stored text is not an InitialPaneLocation
                        // name.
                        if (Enum.TryParse<InitialPaneLocation>(item.Location, out initLocation))
                            paneInfo.Location = initLocation;
                    }
                    if (item.PositionLeft != null && item.PositionTop != null)
                        paneInfo.Position = new Point((double)item.PositionLeft, (double)item.PositionTop);
                    pane = paneInfo;
                    nodes.Add(pane);
                }
                else if (item.IsTabGroupItem)
                {
                    DockTabGroupPaneInfo paneInfo = new DockTabGroupPaneInfo
                    {
                        Name = item.NameType,
                        SelectedIndex = (item.SelectedIndex == null ? 0 : item.SelectedIndex.Value)
                    };
                    if (item.PositionLeft != null && item.PositionTop != null)
                        paneInfo.Position = new Point((double)item.PositionLeft, (double)item.PositionTop);
                    pane = paneInfo;
                    nodes.Add(pane);
                }
                else if (item.IsContentItem)
                {
                    DockContentPaneInfo paneInfo = new DockContentPaneInfo
                    {
                        Name = item.NameType,
                        Id = item.Id == null ? 0 : item.Id.Value,
                        IsPinned = item.IsPinned == null ? false : item.IsPinned.Value,
                        IsHidden = item.IsHidden == null ? false : item.IsHidden.Value
                    };
                    pane = paneInfo;
                    dockLayout.ContentPanes.Add(paneInfo);
                }
                else
                    continue;
                switch (item.ParentName)
                {
                    case "RootDocuments":
                        dockLayout.Documents.Add(pane);
                        break;
                    case "RootPanes":
                        dockLayout.Panes.Add(pane);
                        break;
                    default:
                        // The first recorded container with that name becomes the parent. If none
                        // is found, the node is dropped from the tree.
                        var parent = nodes.FirstOrDefault(p => p.Name == item.ParentName);
                        if (parent != null)
                        {
                            if (parent.Children == null)
                                parent.Children = new List<DockPaneInfo>();
                            parent.Children.Add(pane);
                        }
                        break;
                }
            }
            return dockLayout;
        }
        /// <summary>
        /// Records one live split pane and, recursively, what it holds. Floating panes that are not
        /// visible are skipped along with everything inside them. A visible floating pane stores
        /// its floating location and floating size. A docked pane stores any explicit Width or
        /// Height, and its relative size only when that is not 100 by 100. For example, a relative
        /// size of 50 by 100 is stored as Position (50, 100), while 100 by 100 leaves Position
        /// null. isDocument only matters for roots, because nested calls leave it null.
        /// </summary>
        public static void SaveViewDockLayoutSplitPane(ViewDockLayout view, SplitPane splitPane, DockPaneInfo parent, bool? isDocument = null)
        {
            double? width = null;
            double? height = null;
            Point? position = new Point?();
            // 11/8/18 - floating windows not showing in their default location
            InitialPaneLocation initLocation = XamDockManager.GetInitialLocation(splitPane);
            if (initLocation == InitialPaneLocation.FloatingOnly || initLocation == InitialPaneLocation.DockableFloating)
            {
                if (!splitPane.IsVisible)
                    return;
                position = XamDockManager.GetFloatingLocation(splitPane);
                Size floatSize = XamDockManager.GetFloatingSize(splitPane);
                width = floatSize.Width;
                height = floatSize.Height;
            }
            else
            {
                if (!double.IsNaN(splitPane.Width))
                    width = splitPane.Width;
                if (!double.IsNaN(splitPane.Height))
                    height = splitPane.Height;

                // An empty Size means no relative size was set, so nothing is stored.
                Size relSize = SplitPane.GetRelativeSize(splitPane);
                if (!relSize.IsEmpty)
                {
                    if (relSize.Width != 100 || relSize.Height != 100)
                        position = new Point(relSize.Width, relSize.Height);
                }
            }
            // The node is added before its children are visited, so they can attach to it as their
            // parent.
            DockSplitPaneInfo paneInfo = view.AddSplitPane(parent, splitPane.Name, width, height, splitPane.SplitterOrientation, initLocation, position, isDocument);
            // Each child is handled by kind. Placeholders are unwrapped, content panes are
            // recorded directly, and nested split panes and tab groups are followed only when
            // HasContent finds a content pane below them.
            foreach (FrameworkElement pane in splitPane.Panes)
            {
                if (pane is ContentPanePlaceholder)
                {
                    ContentPane cp = ((ContentPanePlaceholder)pane).Pane;
                    if (cp != null)
                        SaveViewDockLayoutContentPane(view, cp, paneInfo);
                }
                else if (pane is ContentPane)
                    SaveViewDockLayoutContentPane(view, (ContentPane)pane, paneInfo);
                else if (pane is SplitPane)
                {
                    if (HasContent(pane))
                        SaveViewDockLayoutSplitPane(view, (SplitPane)pane, paneInfo);
                }
                else if (pane is TabGroupPane)
                {
                    if (HasContent(pane))
                        SaveViewDockLayoutTabGroup(view, (TabGroupPane)pane, paneInfo);
                }
            }
        }
        /// <summary>
        /// Records a tab group, its selected index, and its relative size when that is not 100 by
        /// 100, then recurses into its items by the same rules as split panes. Items are walked as
        /// plain objects, so items of any other type are ignored.
        /// </summary>
        public static void SaveViewDockLayoutTabGroup(ViewDockLayout view, TabGroupPane tabGroup, DockPaneInfo parent)
        {
            Point? position = new Point?();
            Size relSize = SplitPane.GetRelativeSize(tabGroup);
            if (!relSize.IsEmpty)
            {
                if (relSize.Width != 100 || relSize.Height != 100)
                    position = new Point(relSize.Width, relSize.Height);
            }
            DockTabGroupPaneInfo paneInfo = view.AddTabGroup(parent, tabGroup.Name, tabGroup.SelectedIndex, position);
            foreach (Object pane in tabGroup.Items)
            {
                if (pane is ContentPanePlaceholder)
                {
                    ContentPane cp = ((ContentPanePlaceholder)pane).Pane;
                    if (cp != null)
                        SaveViewDockLayoutContentPane(view, cp, paneInfo);
                }
                else if (pane is ContentPane)
                    SaveViewDockLayoutContentPane(view, (ContentPane)pane, paneInfo);
                else if (pane is SplitPane)
                {
                    SplitPane sp = (SplitPane)pane;
                    if (HasContent(sp))
                        SaveViewDockLayoutSplitPane(view, sp, paneInfo);
                }
                else if (pane is TabGroupPane)
                {
                    TabGroupPane tgp = (TabGroupPane)pane;
                    if (HasContent(tgp))
                        SaveViewDockLayoutTabGroup(view, tgp, paneInfo);
                }
            }
        }
        /// <summary>
        /// Returns TRUE if the Dock item's layout should be saved
        /// </summary>
        /// <param name="pane"></param>
        /// <returns></returns>
        private static bool HasContent(FrameworkElement pane)
        {
            if (pane == null)
                return false;

            if (pane is ContentPanePlaceholder && ((ContentPanePlaceholder)pane).Pane != null)
                return true;
            if (pane is ContentPane)
                return true;
            if (pane is SplitPane)
            {
                foreach (object item in ((SplitPane)pane).Panes)
                {
                    if (HasContent((FrameworkElement)item))
                        return true;
                }
            }
            else if (pane is TabGroupPane)
            {
                foreach (object item in ((TabGroupPane)pane).Items)
                {
                    if (HasContent(item as FrameworkElement))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Recognised form panes are saved under a fixed name, "Graph", "Tranche" or "Form",
        /// together with their id, so they can be matched again later. Any other pane is saved
        /// under its own Name. A recognised type outside those three, or an empty pane name, leaves
        /// the name empty and nothing is saved. Any Visibility other than Visible is saved as
        /// hidden.
        /// </summary>
        public static void SaveViewDockLayoutContentPane(ViewDockLayout view, ContentPane contentPane, DockPaneInfo parent)
        {
            if (contentPane == null)
                return;

            int id = 0;
            FormTypeEnum type;
            string name = string.Empty;
            if (ViewManager.GetFormIdAndType(contentPane, out type, out id))
            {
                switch (type)
                {
                    case FormTypeEnum.Graph:
                        name = "Graph";
                        break;
                    case FormTypeEnum.Tranche:
                        name = "Tranche";
                        break;
                    case FormTypeEnum.NonGraph:
                        name = "Form";
                        break;
                }
            }
            else
                name = contentPane.Name;
            if (!string.IsNullOrEmpty(name))
                view.AddContentPane(parent, name, id, contentPane.IsPinned, contentPane.Visibility != Visibility.Visible);
        }
        /// <summary>
        /// Asks for a target file, and returns at once if no path is chosen. It writes one
        /// ExportDockLayoutItem per user view into a Version 1 document, overwriting any existing
        /// file. Any exception is swallowed, so a failed export ends without a message.
        /// </summary>
        public static void ExportLayouts(List<UserViewsCl> layouts)
        {
            string filePath = DialogService.Instance.SelectSaveFile("*.xml|*.xml", null, "Export Views");
            if (String.IsNullOrEmpty(filePath))
                return;

            try
            {
                ExportDockLayout exportLayout = new ExportDockLayout
                {
                    Version = 1,
                    LayoutItems = new List<ExportDockLayoutItem>()
                };
                foreach (UserViewsCl userView in layouts)
                {
                    ExportDockLayoutItem item = new ExportDockLayoutItem
                    {
                        Name = userView.Label,
                        IsPublic = userView.ProtectionLevel == ProtectionLevels.Public,
                        Data = userView.ViewXaml
                    };
                    exportLayout.LayoutItems.Add(item);
                }
                using (var fileStream = new StreamWriter(filePath, false))
                {
                    System.Xml.Serialization.XmlSerializer xmlSerializer = System.Xml.Serialization.XmlSerializer.FromTypes(new[] { exportLayout.GetType() })[0];
                    xmlSerializer.Serialize(fileStream, exportLayout);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Asks for a file and returns null if none is chosen. A read or parse failure, or a result
        /// that is not an ExportDockLayout, shows an error message and returns null. On success the
        /// raw items are returned and nothing is added to DockLayouts.
        /// </summary>
        public static ExportDockLayout ImportLayouts()
        {
            string filePath = DialogService.Instance.SelectOpenFile("Saved Views (*.xml)|*.xml", "SavedViews.xml", "Import Views");
            if (String.IsNullOrEmpty(filePath))
                return null;

            ExportDockLayout exportDockLayout = null;
            try
            {
                using (StreamReader reader = new StreamReader(filePath))
                {
                    exportDockLayout = System.Xml.Serialization.XmlSerializer.FromTypes(new[] { typeof(ExportDockLayout) })[0].Deserialize(reader) as ExportDockLayout;
                    if (exportDockLayout == null)
                    {
                        DialogService.Instance.ShowMessage("There was an error importing Views from the selected file.", "Import Views Error");
                        return null;
                    }
                }
            }
            catch (Exception)
            {
                DialogService.Instance.ShowMessage("There was an error importing Views from the selected file.", "Import Views Error");
                return null;
            }
            return exportDockLayout;
        }
        /// <summary>
        /// Four left-docked root split panes, each holding one content pane. The graphs pane starts
        /// unpinned, and the last pane is pinned but hidden.
        /// </summary>
        private static ViewDockLayout CreateBlankView()
        {
            ViewDockLayout viewLayout = new ViewDockLayout(Blank);
            DockSplitPaneInfo splitPaneInfo = viewLayout.AddSplitPane(null, "CaseListPane", width: 222,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(splitPaneInfo, "CaseListDock", 0);
            splitPaneInfo = viewLayout.AddSplitPane(null, "FormsPane", width: 222,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(splitPaneInfo, "FormsDock", 0);
            splitPaneInfo = viewLayout.AddSplitPane(null, "GraphsPane", width: 222,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(splitPaneInfo, "GraphsDock", 0, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "ForecastPane", width: 260,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(splitPaneInfo, "ForecastPaneDock", 0, true, true);
            return viewLayout;
        }
        /// <summary>
        /// Same four left panes as the blank view, with a wider case list. These are followed by
        /// five right-docked single-form split panes and a document-host root. That root splits
        /// vertically into two horizontal sub-splits, each holding two tab groups that start on
        /// their first tab.
        /// </summary>
        private static ViewDockLayout CreateStandardView()
        {
            //This is the actual user's Default view, formats same as other views
            ViewDockLayout viewLayout = new ViewDockLayout(Standard);
            DockSplitPaneInfo splitPaneInfo = viewLayout.AddSplitPane(null, "CaseListPane", width: 300,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(splitPaneInfo, "CaseListDock", 0);
            splitPaneInfo = viewLayout.AddSplitPane(null, "FormsPane", width: 222,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(splitPaneInfo, "FormsDock", 0, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "GraphsPane", width: 222,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(splitPaneInfo, "GraphsDock", 0, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "ForecastPane", width: 260,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(splitPaneInfo, "ForecastPaneDock", 0, true, true);

            // Each right-docked split pane holds exactly one form pane, added unpinned.
            splitPaneInfo = viewLayout.AddSplitPane(null, "SplitPane1", width: 773,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(splitPaneInfo, "Form", 21, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "SplitPane2", width: 773,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(splitPaneInfo, "Form", 22, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "SplitPane3", width: 773,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(splitPaneInfo, "Form", 28, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "SplitPane4", width: 773,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(splitPaneInfo, "Form", 24, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "SplitPane5", width: 773,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(splitPaneInfo, "Form", 34, false);

            //Now the main tab groups
            DockTabGroupPaneInfo tabGroupInfo; 
            // isDocument: true makes this split pane the only entry in Documents. Everything added
            // beneath it lives in the document host.
            splitPaneInfo = viewLayout.AddSplitPane(null, "MainDocumentSplitPane", orientation: Orientation.Vertical, isDocument: true);
            DockSplitPaneInfo subSplitPaneInfo = viewLayout.AddSplitPane(splitPaneInfo, "MainDocumentSubSplitPane1", orientation: Orientation.Horizontal);
            tabGroupInfo = viewLayout.AddTabGroup(subSplitPaneInfo, "MainTabGroup", 0);

            viewLayout.AddContentPane(tabGroupInfo, "Form", 15);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 16);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 40);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 3);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 14);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 23);

            tabGroupInfo = viewLayout.AddTabGroup(subSplitPaneInfo, "SecondTabGroup", 0);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 6);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 17);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 1048);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 12);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 11);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 25);

            // The second sub-split has the same parent as the first, so the two stack under the
            // vertical root.
            subSplitPaneInfo = viewLayout.AddSplitPane(splitPaneInfo, "MainDocumentSubSplitPane2", orientation: Orientation.Horizontal);
            tabGroupInfo = viewLayout.AddTabGroup(subSplitPaneInfo, "ThirdTabGroup", 0);
            viewLayout.AddContentPane(tabGroupInfo, "Graph", 1);

            tabGroupInfo = viewLayout.AddTabGroup(subSplitPaneInfo, "FourthTabGroup", 0);
            viewLayout.AddContentPane(tabGroupInfo, "Graph", 0);
            return viewLayout;
        }
        /// <summary>
        /// Same left and right structure as the standard view. Only which forms go into which of
        /// the four document tab groups differs, and the fourth group holds two graphs.
        /// </summary>
        private static ViewDockLayout CreateADView()
        {
            //This is the actual user's Default view, formats same as other views
            ViewDockLayout viewLayout = new ViewDockLayout(ADView);
            DockSplitPaneInfo splitPaneInfo = viewLayout.AddSplitPane(null, "CaseListPane", width: 300,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(splitPaneInfo, "CaseListDock", 0);
            splitPaneInfo = viewLayout.AddSplitPane(null, "FormsPane", width: 222,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(splitPaneInfo, "FormsDock", 0, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "GraphsPane", width: 222,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(splitPaneInfo, "GraphsDock", 0, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "ForecastPane", width: 260,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(splitPaneInfo, "ForecastPaneDock", 0, true, true);

            splitPaneInfo = viewLayout.AddSplitPane(null, "SplitPane1", width: 773,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(splitPaneInfo, "Form", 21, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "SplitPane2", width: 773,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(splitPaneInfo, "Form", 22, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "SplitPane3", width: 773,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(splitPaneInfo, "Form", 28, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "SplitPane4", width: 773,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(splitPaneInfo, "Form", 24, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "SplitPane5", width: 773,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(splitPaneInfo, "Form", 34, false);

            //Now the main tab groups
            DockTabGroupPaneInfo tabGroupInfo;
            splitPaneInfo = viewLayout.AddSplitPane(null, "MainDocumentSplitPane", orientation: Orientation.Vertical, isDocument: true);
            //Split the doc host into four quadrants
            DockSplitPaneInfo subSplitPaneInfo = viewLayout.AddSplitPane(splitPaneInfo, "MainDocumentSubSplitPane1", orientation: Orientation.Horizontal);
            tabGroupInfo = viewLayout.AddTabGroup(subSplitPaneInfo, "MainTabGroup", 0);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 15);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 16);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 1043);

            tabGroupInfo = viewLayout.AddTabGroup(subSplitPaneInfo, "SecondTabGroup", 0);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 6);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 17);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 1048);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 12);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 11);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 14);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 25);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 23);

            subSplitPaneInfo = viewLayout.AddSplitPane(splitPaneInfo, "MainDocumentSubSplitPane2", orientation: Orientation.Horizontal);
            tabGroupInfo = viewLayout.AddTabGroup(subSplitPaneInfo, "ThirdTabGroup", 0);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 3);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 40);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 41);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 1040);

            tabGroupInfo = viewLayout.AddTabGroup(subSplitPaneInfo, "FourthTabGroup", 0);
            viewLayout.AddContentPane(tabGroupInfo, "Graph", 0);
            viewLayout.AddContentPane(tabGroupInfo, "Graph", 2);
            return viewLayout;
        }
        /// <summary>
        /// Left panes as in the standard view and seven right-docked form panes. The document host
        /// holds a single sub-split with one tab group that collects every form.
        /// </summary>
        private static ViewDockLayout CreateLaptopView()
        {
            ViewDockLayout viewLayout = new ViewDockLayout(Laptop);
            DockSplitPaneInfo splitPaneInfo = viewLayout.AddSplitPane(null, "CaseListPane", width: 300,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(splitPaneInfo, "CaseListDock", 0);
            splitPaneInfo = viewLayout.AddSplitPane(null, "FormsPane", width: 222,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(splitPaneInfo, "FormsDock", 0, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "GraphsPane", width: 222,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(splitPaneInfo, "GraphsDock", 0, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "ForecastPane", width: 260,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(splitPaneInfo, "ForecastPaneDock", 0, true, true);

            splitPaneInfo = viewLayout.AddSplitPane(null, "SplitPane1", width: 773,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(splitPaneInfo, "Form", 28, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "SplitPane2", width: 773,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(splitPaneInfo, "Form", 34, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "SplitPane3", width: 773,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(splitPaneInfo, "Form", 24, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "SplitPane4", width: 773,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(splitPaneInfo, "Form", 35, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "SplitPane5", width: 773,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(splitPaneInfo, "Form", 22, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "SplitPane6", width: 773,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(splitPaneInfo, "Form", 21, false);
            splitPaneInfo = viewLayout.AddSplitPane(null, "SplitPane7", width: 773,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(splitPaneInfo, "Form", 23, false);

            //Now the main tab groups
            DockTabGroupPaneInfo tabGroupInfo;
            splitPaneInfo = viewLayout.AddSplitPane(null, "MainDocumentSplitPane", orientation: Orientation.Vertical, isDocument: true);
            // splitPaneInfo is reassigned to the sub-split, so the tab group is attached under it,
            // not under the document root.
            splitPaneInfo = viewLayout.AddSplitPane(splitPaneInfo, "MainDocumentSubSplitPane1", orientation: Orientation.Horizontal);
            tabGroupInfo = viewLayout.AddTabGroup(splitPaneInfo, "MainTabGroup", 0);

            viewLayout.AddContentPane(tabGroupInfo, "Form", 15);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 16);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 6);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 17);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 1048);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 11);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 12);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 25);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 40);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 3);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 41);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 14);
            viewLayout.AddContentPane(tabGroupInfo, "Form", 1040);

            return viewLayout;
        }
        /// <summary>
        /// Left and right docked panes like the other views, plus two DockableFloating split panes.
        /// Each floating pane has a fixed 624 by 517 size, a fixed position and one tab group. The
        /// tab group names FloatTabGroup1 and FloatTabGroup2 are the ones FixClassicView searches
        /// for later.
        /// </summary>
        private static ViewDockLayout CreateClassicView()
        {
            //This is the actual user's Default view
            ViewDockLayout viewLayout = new ViewDockLayout(Classic);
            viewLayout.AddSplitPane(null, "CaseListPane", width: 300,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            // Panes[0] refers to the split pane just added. Each Panes[i] below relies on the
            // exact order of the AddSplitPane calls before it.
            viewLayout.AddContentPane(viewLayout.Panes[0], "CaseListDock", 0);
            viewLayout.AddSplitPane(null, "FormsPane", width: 222,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(viewLayout.Panes[1], "FormsDock", 0, false);
            viewLayout.AddSplitPane(null, "GraphsPane", width: 222,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(viewLayout.Panes[2], "GraphsDock", 0, false);
            viewLayout.AddSplitPane(null, "ForecastPane", width: 260,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedLeft);
            viewLayout.AddContentPane(viewLayout.Panes[3], "ForecastPaneDock", 0, true, true);

            viewLayout.AddSplitPane(null, "SplitPane1", width: 758,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(viewLayout.Panes[4], "Form", 30, false);
            viewLayout.AddSplitPane(null, "SplitPane2", width: 738,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(viewLayout.Panes[5], "Form", 23, false);
            viewLayout.AddSplitPane(null, "SplitPane3", width: 738,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(viewLayout.Panes[6], "Form", 22, false);
            viewLayout.AddSplitPane(null, "SplitPane4", width: 738,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(viewLayout.Panes[7], "Form", 21, false);
            viewLayout.AddSplitPane(null, "SplitPane5", width: 738,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockedRight);
            viewLayout.AddContentPane(viewLayout.Panes[8], "Form", 24, false);

            // Floating pane 1
            viewLayout.AddSplitPane(null, "FloatSplitPane1", width: 624, height: 517,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockableFloating, position: new Point(686,138));
            // Panes.Last() is the floating split pane just added, so the tab group becomes its
            // first child.
            viewLayout.AddTabGroup(viewLayout.Panes.Last(), "FloatTabGroup1");
            // Children[0] is the tab group added on the previous line, so these graphs become its
            // tabs.
            viewLayout.AddContentPane(((DockTabGroupPaneInfo)viewLayout.Panes.Last().Children[0]), "Graph", 5);
            viewLayout.AddContentPane(((DockTabGroupPaneInfo)viewLayout.Panes.Last().Children[0]), "Graph", 1);
            viewLayout.AddContentPane(((DockTabGroupPaneInfo)viewLayout.Panes.Last().Children[0]), "Graph", 0);

            // Floating pane 2
            viewLayout.AddSplitPane(null, "FloatSplitPane2", width: 624, height: 517,
                orientation: Orientation.Vertical, location: InitialPaneLocation.DockableFloating, position: new Point(335,138));
            viewLayout.AddTabGroup(viewLayout.Panes.Last(), "FloatTabGroup2");
            // The same lookup now reaches the second floating pane's tab group, because that split
            // pane is now the last root.
            viewLayout.AddContentPane(((DockTabGroupPaneInfo)viewLayout.Panes.Last().Children[0]), "Form", 15);
            viewLayout.AddContentPane(((DockTabGroupPaneInfo)viewLayout.Panes.Last().Children[0]), "Form", 16);
            viewLayout.AddContentPane(((DockTabGroupPaneInfo)viewLayout.Panes.Last().Children[0]), "Form", 25);
            viewLayout.AddContentPane(((DockTabGroupPaneInfo)viewLayout.Panes.Last().Children[0]), "Form", 1048);
            viewLayout.AddContentPane(((DockTabGroupPaneInfo)viewLayout.Panes.Last().Children[0]), "Form", 17);
            viewLayout.AddContentPane(((DockTabGroupPaneInfo)viewLayout.Panes.Last().Children[0]), "Form", 11);
            viewLayout.AddContentPane(((DockTabGroupPaneInfo)viewLayout.Panes.Last().Children[0]), "Form", 6);
            viewLayout.AddContentPane(((DockTabGroupPaneInfo)viewLayout.Panes.Last().Children[0]), "Form", 12);
            viewLayout.AddContentPane(((DockTabGroupPaneInfo)viewLayout.Panes.Last().Children[0]), "Form", 3);
            viewLayout.AddContentPane(((DockTabGroupPaneInfo)viewLayout.Panes.Last().Children[0]), "Form", 40);
            viewLayout.AddContentPane(((DockTabGroupPaneInfo)viewLayout.Panes.Last().Children[0]), "Form", 14);
            return viewLayout;
        }

        /// <summary>
        /// Fixes the sizes and positions of classic floating panes when the main window size or state changes
        /// </summary>
        /// <param name="mainWindow"></param>
        /// <param name="floatingWindow"></param>
        public static void FixClassicView(Window mainWindow, Window floatingWindow)
        {
            // Does nothing outside the classic view, which ClearClassicView decides.
            if (!_isClassicView)
                return;

            // The offsets below take one pair of fixed values when the main window is maximized
            // and another pair otherwise.
            bool maximized = mainWindow.WindowState == WindowState.Maximized;

            // Main window location in screen coordinates
            double xLoc = maximized ? 336 : 345;
            double yLoc = maximized ? 138 : 144;

            // A window whose title contains "General Info" is handled as the forms window. Every
            // other window is handled as the graphs window and is right-aligned further down.
            bool isFormTabGroup = floatingWindow.Title.Contains("General Info");

            // Current x and y positions of floating window
            double curX = floatingWindow.Left;
            double curY = floatingWindow.Top;
            // Current width and height of floating window
            double curWidth = floatingWindow.ActualWidth;
            double curHeight = floatingWindow.ActualHeight;

            Point mainLoc = mainWindow.GetWindowLocation();
            // The space available inside the main window after subtracting the offsets. For
            // example, an ActualWidth of 1600 with the window not maximized gives 1600 − 345 − 56
            // = 1199.
            double mainWinWidth = mainWindow.ActualWidth - xLoc - 56;
            double mainWinHeight = mainWindow.ActualHeight - yLoc - 50;

            // New width and height for floating windows
            double ratioWidth = mainWinWidth * 0.36;
            // The width is 64% of the available space. Continuing the example, 1199 − 431.64 =
            // 767.36, which is already within the bounds below.
            double newWidth = mainWinWidth - ratioWidth;
            double newHeight = mainWinHeight;

            // Window screen position values
            double newX = mainLoc.X + xLoc;
            double newY = mainLoc.Y + yLoc;

            // A width under 624 is raised to 624 when the space allows, otherwise to the whole
            // available width. It is then bounded to 400..995. For example, available 800 gives
            // 512, which is raised to 624. Available 500 gives 320, which becomes 500. Available
            // 300 gives 192, then 300, then 400.
            if (newWidth < 624)
            {
                if (624 <= mainWinWidth)
                    newWidth = 624;
                else
                    newWidth = mainWinWidth;
            }
            if (newWidth < 400)
                newWidth = 400;
            else if (newWidth > 995)
                newWidth = 995;

            // The height is the full available height, bounded to 400..700.
            if (newHeight < 400)
                newHeight = 400;
            else if (newHeight > 700)
                newHeight = 700;

            if (isFormTabGroup)
            {
                // The tab group is looked up again on every call. DockClassicPane uses it later to
                // add form panes.
                _classicViewFormsPane = floatingWindow.FindChild<TabGroupPane>("FloatTabGroup2");
            }
            else
            {
                _classicViewGraphsPane = floatingWindow.FindChild<TabGroupPane>("FloatTabGroup1");
                // Right-aligns the graphs window, placing its right edge at the main window's
                // right side minus 56.
                newX = mainLoc.X + mainWindow.ActualWidth - 56 - newWidth;
            }

            // The position is written only when either coordinate differs as judged by
            // Utils.NumberNotEquals with a 1e-12 tolerance. The size below is handled the same
            // way.
            if (Utils.NumberNotEquals(curX, newX, 1e-12) || Utils.NumberNotEquals(curY, newY, 1e-12))
            {
                floatingWindow.Left = newX;
                floatingWindow.Top = newY;
            }
            if (Utils.NumberNotEquals(curWidth, newWidth, 1e-12) || Utils.NumberNotEquals(curHeight, newHeight, 1e-12))
            {
                floatingWindow.Width = newWidth;
                floatingWindow.Height = newHeight;
            }
        }
        /// <summary>
        ///  Adds Form or Graph panes to the right tab group in classic view
        ///  Returns TRUE if successful
        /// </summary>
        /// <param name="contentPane"></param>
        /// <param name="formType"></param>
        /// <returns></returns>
        public static bool DockClassicPane(ContentPane contentPane, FormTypeEnum formType)
        {
            if (!_isClassicView)
                return false;

            try
            {
                // Graph panes go to the graphs group. Every other form type, Tranche included,
                // goes to the forms group.
                TabGroupPane tabGroup = formType == FormTypeEnum.Graph ? _classicViewGraphsPane : _classicViewFormsPane;
                if (tabGroup != null && tabGroup.IsInitialized && tabGroup.IsLoaded && tabGroup.IsVisible)
                    tabGroup.Items.Add(contentPane);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Call this whenever the selected view changes. It forgets both cached tab groups, which
        /// FixClassicView finds again. It then sets the classic flag only when the view's
        /// protection level equals, as an integer, the ProtectionLevels value compared here and its
        /// label is exactly "V2 Classic".
        /// </summary>
        public static void ClearClassicView(UserViewsCl selectedView)
        {
            _classicViewFormsPane = null;
            _classicViewGraphsPane = null;
            _isClassicView = (int)selectedView.ProtectionLevel == (int)ProtectionLevels.PRIVARA && selectedView.Label == Classic;
        }
    }
}
