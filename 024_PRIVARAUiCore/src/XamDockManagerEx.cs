/*
 * Extends the dock manager so that items dragged with the drag-and-drop framework, not just panes,
 * can be docked. While a drag moves, DragWithinDockManager finds the pane under the pointer and
 * shows a separate topmost tool window holding a DragDockIndicator over it. It also mirrors the
 * highlighted indicator part as an adorner on that pane. CreateDocumentFromDrag reads the
 * pointed-at element and the highlighted position on drop to decide whether to float a new pane,
 * add a document, tab into the target or split beside it, and ClearDockIndicators then resets that
 * state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Infragistics.DragDrop;
using Infragistics.Windows;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using PRIVARA.UiCore.Classes;

namespace PRIVARA.UiCore
{
    public class XamDockManagerEx : XamDockManager
    {
        /// <summary>
        /// Created once in the constructor and reused for every drag; it is shown and closed over
        /// different elements as the pointer moves.
        /// </summary>
        private readonly ToolWindow _dragDockWindow;
        private readonly DragDockIndicator _dockingIndicator;
        /// <summary>
        /// The element the indicator window is currently shown over; CreateDocumentFromDrag uses it
        /// as the drop target and ClearDockIndicators resets it.
        /// </summary>
        private FrameworkElement _currentDragIndicatorParent;
        /// <summary>
        /// Exists only while some indicator part is highlighted, and is attached to the adorner
        /// layer of _currentDragIndicatorParent.
        /// </summary>
        private DockingHighlightAdorner _dockingHighlightAdorner;

        public XamDockManagerEx()
        {
            _dockingIndicator = new DragDockIndicator
            {
                Position = DockingIndicatorPosition.Center,
                IsHitTestVisible = true
            };

            // The window's template is only a content presenter named PART_Content, so the
            // indicator is shown with no border or title bar.
            FrameworkElementFactory presenter = new FrameworkElementFactory(typeof(ContentPresenter)) { Name = "PART_Content" };
            ControlTemplate template = new ControlTemplate(typeof(ToolWindow)) { VisualTree = presenter };
            template.Seal();

            _dragDockWindow = new ToolWindow
            {
                ResizeMode = ResizeMode.NoResize,
                UseOSNonClientArea = false,
                Template = template,
                IsOwnedWindow = false,
                WindowStartupLocation = ToolWindowStartupLocation.Manual,
                Topmost = true,
                AllowClose = false,
                VerticalAlignmentMode = ToolWindowAlignmentMode.Fixed,
                HorizontalAlignmentMode = ToolWindowAlignmentMode.Fixed,
                Content = _dockingIndicator,
                IsHitTestVisible = true,
                Visibility = Visibility.Visible,
                Tag = this
            };

            // Keeps the indicator window's flow direction in step with the dock manager, one way.
            _dragDockWindow.SetBinding(ToolWindow.FlowDirectionProperty, Infragistics.Windows.Utilities.CreateBindingObject(ToolWindow.FlowDirectionProperty, System.Windows.Data.BindingMode.OneWay, this));
            // Merges the dock manager's own resources so that lookups from inside the indicator
            // window can find them.
            _dragDockWindow.Resources.MergedDictionaries.Add(Resources);

            // Registered as a drop target so drag events report this window as the target, which
            // DragWithinDockManager checks to switch to highlighting.
            DragDropManager.SetDropTarget(
                _dragDockWindow,
                new DropTarget
                {
                    IsDropTarget = true
                });
        }

        /// <summary>
        /// The window holding the docking indicator, shown over the pane under the pointer while dragging.
        /// </summary>
        public ToolWindow DragDockWindow => _dragDockWindow;

        #region [+] OnInitialized(EventArgs e)
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // The dock manager itself accepts drops, so drags over its docked area and document
            // content raise move and drop events.
            DragDropManager.SetDropTarget(
                this,
                new DropTarget
                {
                    IsDropTarget = true
                });
        }
        #endregion

        #region [+] OnToolWindowLoaded(PaneToolWindowEventArgs args)
        protected override void OnToolWindowLoaded(PaneToolWindowEventArgs args)
        {
            base.OnToolWindowLoaded(args);

            // Floating tool windows are registered too, so drags over floating panes are reported
            // with the window as the target.
            DragDropManager.SetDropTarget(
                args.Window,
                new DropTarget
                {
                    IsDropTarget = true
                });
        }
        #endregion
        
        #region [+] CreateDocumentFromDrag(string header, string name, UIElement content, DropEventArgs e, out ContentPane cp)
        /// <summary>
        /// Returns false only when no split pane or content pane target is found. cp is set for the
        /// document and pane branches but stays null for the floating branch, which still returns
        /// true.
        /// </summary>
        public bool CreateDocumentFromDrag(string header, string name, UIElement content, DropEventArgs e, out ContentPane cp)
        {
            cp = null;

            // save the parent (before clearing indicators)
            FrameworkElement dragParent = _currentDragIndicatorParent;

            // The highlight must be read here as well, because ClearDockIndicators resets it to
            // null along with the parent.
            InitialPaneLocation? docPaneLocation = DockManagerUtilities.GetInitialPaneLocation(_dockingIndicator.DragHighlightPosition);
            bool newTabGroup = _dockingIndicator.DragHighlightPosition == DockingIndicatorPosition.Center;
            bool newSplitPane = docPaneLocation != null;

            //Remove the DragWindow and its position indicator
            ClearDockIndicators();

            //Create new window
            if (newTabGroup == false && newSplitPane == false)
            {
                // Reached when no part was highlighted or the position maps to no location, so the
                // form opens in its own floating split pane.
                TabGroupPane tabGroupPane = DockManagerUtilities.CreateTabGroupPane();

                ContentPane pane = DockManagerUtilities.CreateContentPane(header, content);
                pane.Name = name;
                tabGroupPane.Items.Add(pane);

                SplitPane splitPane = DockManagerUtilities.CreateSplitPane();
                splitPane.Panes.Add(tabGroupPane);

                // Places the 600×400 window so the pointer sits near its top centre; for a pointer
                // at screen (1000, 500) the location becomes (700, 492).
                Point pt = PointToScreen(Mouse.GetPosition(this));
                pt.X = pt.X - 300;
                pt.Y = pt.Y - 8;
                SetInitialLocation(splitPane, InitialPaneLocation.DockableFloating);
                SetFloatingLocation(splitPane, pt);
                SetFloatingSize(splitPane, new Size(600, 400));

                // add to panes collection
                Panes.Add(splitPane);
                // Activating brings the new pane to the front.
                pane.Activate();
                return true;
            }

            // dropping on document host
            if (dragParent == this || dragParent == Content)
            {
                // check if we need a document host...
                if (Content is DocumentContentHost == false)
                    Content = new DocumentContentHost();

                // add a document
                ContentPane contentPane = AddDocument(header, content);
                // Reached when the indicator was shown over the dock manager or its Content,
                // meaning no pane was under the pointer; any highlighted part adds a document.
                contentPane.Name = name;
                // With RemovePane, closing the pane removes it from the layout.
                contentPane.CloseAction = PaneCloseAction.RemovePane;
                contentPane.Activate();

                // return the docpane
                cp = contentPane;
                return true;
            }

            // Otherwise the indicator must have been over a ContentPane found by
            // DragWithinDockManager; any other parent returns false.
            ContentPane dragContentPane = dragParent as ContentPane;
            if (dragContentPane != null)
            {
                // Without an enclosing split pane the drop is abandoned, after the indicators have
                // already been cleared and no pane created.
                SplitPane parentPane = DockManagerUtilities.GetParentPane(dragParent);

                // return now if we can't found parent split pane
                if (parentPane == null)
                    return false;

                ContentPane sourceContentPane = DockManagerUtilities.CreateContentPane(header, content);
                sourceContentPane.Name = name;
                sourceContentPane.CloseAction = PaneCloseAction.RemovePane;

                // create a new tabgroup if not dropping on one
                if (newTabGroup == true)
                {
                    // For a center drop the new pane joins the target's tab group; a pane not yet
                    // in one is first wrapped in a new group at the same index.
                    TabGroupPane parentTabGroupPane = dragParent.Parent as TabGroupPane;

                    if (parentTabGroupPane == null)
                    {
                        int index = parentPane.Panes.IndexOf(dragParent);
                        parentTabGroupPane = DockManagerUtilities.CreateTabGroupPane();
                        parentPane.Panes.Insert(index, parentTabGroupPane);
                        // The pane must leave the split pane before joining the group, since a WPF
                        // element can have only one logical parent.
                        parentPane.Panes.Remove(dragParent);
                        parentTabGroupPane.Items.Add(dragParent);
                    }

                    // Inserting at index 0 makes the new form the first tab in the group.
                    parentTabGroupPane.Items.Insert(0, sourceContentPane);

                    // return the content pane and activate it
                    cp = sourceContentPane;
                    sourceContentPane.Activate();
                    return true;
                }

                // For an edge drop the split applies to the whole enclosing split pane: all its
                // current children move into an outer split pane that keeps the old orientation,
                // and the new pane goes beside it.
                TabGroupPane tabGroup = DockManagerUtilities.CreateTabGroupPane();
                tabGroup.Items.Add(sourceContentPane);

                SplitPane innerSplitPane = DockManagerUtilities.CreateSplitPane();
                innerSplitPane.Panes.Add(tabGroup);

                SplitPane outerSplitPane = DockManagerUtilities.CreateSplitPane();

                // move child panes into the new outer split pane
                FrameworkElement[] panes = new FrameworkElement[parentPane.Panes.Count];
                // Copied to an array because the loop below changes the collection it would
                // otherwise enumerate.
                parentPane.Panes.CopyTo(panes, 0);
                outerSplitPane.SplitterOrientation = parentPane.SplitterOrientation;
                // The outer pane is added before the children move, so after the loop it is the
                // parent's only child and the Count used below is 1.
                parentPane.Panes.Add(outerSplitPane);

                foreach (FrameworkElement elem in panes)
                {
                    parentPane.Panes.Remove(elem);
                    outerSplitPane.Panes.Add(elem);
                }

                // insert inner split pane in correct position/orientation
                int pos = (docPaneLocation == InitialPaneLocation.DockedLeft || docPaneLocation == InitialPaneLocation.DockedTop) ? 0 : parentPane.Panes.Count;
                Orientation orientation = (docPaneLocation == InitialPaneLocation.DockedLeft || docPaneLocation == InitialPaneLocation.DockedRight) ? Orientation.Vertical : Orientation.Horizontal;
                parentPane.SplitterOrientation = orientation;
                parentPane.Panes.Insert(pos, innerSplitPane);

                // return the content pane and activate it
                cp = sourceContentPane;
                sourceContentPane.Activate();

                return true;
            }

            return false;
        }
        #endregion

        #region [+] DragWithinDockManager(DragDropMoveEventArgs e)
        /// <summary>
        /// Uses the drop target the framework reports under the pointer.
        /// </summary>
        public void DragWithinDockManager(DragDropMoveEventArgs e)
        {
            DragWithinDockManager(e, e.DropTarget);
        }

        /// <summary>
        /// As above, for the target the caller found under the pointer (the indicator window when the
        /// pointer is over it).
        /// </summary>
        public void DragWithinDockManager(DragDropMoveEventArgs e, UIElement target)
        {
            // Over the indicator window, the pointer position is mapped into the indicator so the
            // part under it is highlighted on the target element.
            if (target == _dragDockWindow)
            {
                _dockingIndicator.SetHighlightPosition(e.GetPosition(_dockingIndicator));
                DragHighlight();
            }
            else
            {
                // Anywhere else, the old highlight is dropped and the indicator is moved to the
                // element under the pointer.
                ClearDragHighlight();

                ContentPane paneFound = null;

                // Panes are searched only when the target is the dock manager or a tool window;
                // for a tool window only panes inside it count, and the first match in activation
                // order wins.
                if (target == this || target is ToolWindow)
                {
                    ToolWindow window = target as ToolWindow;
                    foreach (ContentPane cp in GetPanes(PaneNavigationOrder.ActivationOrder))
                    {
                        // Skips panes with no measured size or that are not visible, since their
                        // bounds cannot contain the pointer.
                        if ((cp != null && (double.IsNaN(cp.ActualWidth) == false)) && (double.IsNaN(cp.ActualHeight) == false) && cp.IsVisible)
                        {
                            if (window == null || DockManagerUtilities.GetParentToolWindow(cp) == window)
                            {
                                Point pt = e.GetPosition(cp);
                                if ((pt.X >= 0 && pt.X <= cp.ActualWidth) && (pt.Y >= 0 && pt.Y <= cp.ActualHeight))
                                {
                                    paneFound = cp;
                                    break;
                                }
                            }
                        }
                    }
                }

                // When no pane contains the pointer, the indicator falls back to the dock
                // manager's Content if that is an element, otherwise to the dock manager itself.
                ShowDragIndicators(paneFound ?? (Content != null && Content is FrameworkElement ? (FrameworkElement)Content : this));
            }
        }
        #endregion

        #region [+] ClearDragHighlight()
        /// <summary>
        /// Clearing the local value returns the position to its null default, and DragHighlight
        /// then removes any adorner.
        /// </summary>
        private void ClearDragHighlight()
        {
            _dockingIndicator.ClearValue(DragDockIndicator.DragHighlightPositionProperty);
            DragHighlight();
        }
        #endregion

        #region [+] DragHighlight()
        /// <summary>
        /// Keeps the adorner in step with the indicator's highlight, creating it on first use and
        /// removing it when the highlight is null.
        /// </summary>
        private void DragHighlight()
        {
            if (_dockingIndicator.DragHighlightPosition == null)
            {
                if (_currentDragIndicatorParent != null && _dockingHighlightAdorner != null)
                {
                    // The adorner can only be removed while _currentDragIndicatorParent is still
                    // set, since that element supplies the adorner layer.
                    AdornerLayer.GetAdornerLayer(_currentDragIndicatorParent).Remove(_dockingHighlightAdorner);
                    _dockingHighlightAdorner = null;
                }

                return;
            }

            if (_currentDragIndicatorParent == null)
                return;

            if (_dockingHighlightAdorner == null)
            {
                _dockingHighlightAdorner = new DockingHighlightAdorner(_currentDragIndicatorParent);
                AdornerLayer.GetAdornerLayer(_currentDragIndicatorParent).Add(_dockingHighlightAdorner);
            }

            // The cast is safe here because the null case returned above.
            _dockingHighlightAdorner.DragHighlightPosition = (DockingIndicatorPosition)_dockingIndicator.DragHighlightPosition;
        }
        #endregion

        #region [+] ShowDragIndicators(FrameworkElement parent)
        private void ShowDragIndicators(FrameworkElement parent)
        {
            // Nothing changes while the highlight adorner is already on this element.
            if (_dockingHighlightAdorner != null && _dockingHighlightAdorner.AdornedElement == parent)
                return;

            if (_dragDockWindow.IsVisible || _dragDockWindow.Owner != parent)
            {
                // The window is not reshown for the element it is already tracking; for a
                // different element it is closed and shown again.
                if (_currentDragIndicatorParent == parent)
                    return;

                _dragDockWindow.Close();
            }

            _currentDragIndicatorParent = parent;
            _dragDockWindow.VerticalAlignmentMode = ToolWindowAlignmentMode.Fixed;
            _dragDockWindow.VerticalAlignment = VerticalAlignment.Center;
            _dragDockWindow.HorizontalAlignment = HorizontalAlignment.Center;
            // The centre alignments set above place the indicator window in the middle of the
            // element.
            _dragDockWindow.Show(parent, false, false);
        }
        #endregion

        #region [+] ClearDockIndicators()
        /// <summary>
        /// Called on drop, cancel and end; after it runs, no highlight, adorner, parent or open
        /// indicator window remains.
        /// </summary>
        public void ClearDockIndicators()
        {
            // Must come before the parent is reset, because removing the adorner needs the
            // parent's adorner layer.
            ClearDragHighlight();

            if (_currentDragIndicatorParent != null)
                _currentDragIndicatorParent = null;

            if (_dragDockWindow.IsVisible)
            {
                _dragDockWindow.Close();
                _currentDragIndicatorParent = null;
            }
        }
        #endregion
    }
}
