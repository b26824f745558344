using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Infragistics.DragDrop;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using PRIVARA.UiCore;

namespace PRIVARA.Extensions
{
    /// <summary>
    /// Drag and drop of documents onto a plain dock manager, as XamDockManagerEx does for itself:
    /// while dragging, a window with the docking indicator is shown over the pane under the pointer
    /// and an adorner marks the position chosen. Only one drag is tracked at a time, so the state is
    /// shared by all dock managers.
    /// </summary>
    public static class XamDockManagerExtension
    {
        private static DragDockIndicator _dockingIndicator;
        private static FrameworkElement _currentDragIndicatorParent;
        private static DockingHighlightAdorner _dockingHighlightAdorner;

        /// <summary>
        /// The window holding the docking indicator; its Tag is the dock manager it serves.
        /// </summary>
        public static ToolWindow DragDockIndicators { get; private set; }

        public static void InitializeExtension(this XamDockManager dockManager)
        {
            // A XamDockManagerEx shows its own indicator window and keeps the drop position where its
            // CreateDocumentFromDrag reads it, so the drag is handed to it.
            if (dockManager is XamDockManagerEx dockManagerEx)
            {
                DragDockIndicators = dockManagerEx.DragDockWindow;
                return;
            }

            _dockingIndicator = new DragDockIndicator
            {
                Position = DockingIndicatorPosition.Center,
                IsHitTestVisible = true
            };

            FrameworkElementFactory presenter = new FrameworkElementFactory(typeof(ContentPresenter)) { Name = "PART_Content" };
            ControlTemplate template = new ControlTemplate(typeof(ToolWindow)) { VisualTree = presenter };
            template.Seal();

            DragDockIndicators = new ToolWindow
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
                Tag = dockManager
            };
            DragDockIndicators.Resources.MergedDictionaries.Add(dockManager.Resources);

            DragDropManager.SetDropTarget(DragDockIndicators, new DropTarget { IsDropTarget = true });
            DragDropManager.SetDropTarget(dockManager, new DropTarget { IsDropTarget = true });
            dockManager.ToolWindowLoaded += OnToolWindowLoaded;
        }

        public static void DetachExtension(this XamDockManager dockManager)
        {
            dockManager.ClearDockIndicators();
            dockManager.ToolWindowLoaded -= OnToolWindowLoaded;
            dockManager.ClearValue(DragDropManager.DropTargetProperty);
            if (DragDockIndicators != null && DragDockIndicators.Tag == dockManager)
                DragDockIndicators = null;
        }

        /// <summary>
        /// Floating windows become drop targets, so a drag over one reports that window.
        /// </summary>
        private static void OnToolWindowLoaded(object sender, PaneToolWindowEventArgs e)
        {
            DragDropManager.SetDropTarget(e.Window, new DropTarget { IsDropTarget = true });
        }

        /// <summary>
        /// Over the indicator window the part under the pointer is highlighted; elsewhere the
        /// indicator moves over the visible pane under the pointer (only that window's panes over a
        /// floating window), or over the document area when there is none.
        /// </summary>
        public static void DragWithinDockManager(this XamDockManager dockManager, DragDropMoveEventArgs e, FrameworkElement target)
        {
            if (DragDockIndicators == null)
                return;

            if (dockManager is XamDockManagerEx dockManagerEx)
            {
                dockManagerEx.DragWithinDockManager(e, target);
                return;
            }

            if (target == DragDockIndicators)
            {
                _dockingIndicator.SetHighlightPosition(e.GetPosition(_dockingIndicator));
                DragHighlight();
                return;
            }

            ClearDragHighlight();

            ContentPane paneFound = null;
            if (target == dockManager || target is ToolWindow)
            {
                ToolWindow window = target as ToolWindow;
                foreach (ContentPane cp in dockManager.GetPanes(PaneNavigationOrder.ActivationOrder))
                {
                    if (cp.IsVisible && (window == null || DockManagerUtilities.GetParentToolWindow(cp) == window))
                    {
                        Point pt = e.GetPosition(cp);
                        if (pt.X >= 0 && pt.X <= cp.ActualWidth && pt.Y >= 0 && pt.Y <= cp.ActualHeight)
                        {
                            paneFound = cp;
                            break;
                        }
                    }
                }
            }

            ShowDragIndicators(paneFound ?? (dockManager.Content as FrameworkElement ?? dockManager));
        }

        public static void ClearDockIndicators(this XamDockManager dockManager)
        {
            if (dockManager is XamDockManagerEx dockManagerEx)
            {
                dockManagerEx.ClearDockIndicators();
                return;
            }

            ClearDragHighlight();
            _currentDragIndicatorParent = null;
            DragDockIndicators?.Close();
        }

        private static void ClearDragHighlight()
        {
            _dockingIndicator?.ClearValue(DragDockIndicator.DragHighlightPositionProperty);
            DragHighlight();
        }

        /// <summary>
        /// Keeps at most one adorner, over the current parent; no position removes it.
        /// </summary>
        private static void DragHighlight()
        {
            if (_dockingIndicator?.DragHighlightPosition == null)
            {
                if (_currentDragIndicatorParent != null && _dockingHighlightAdorner != null)
                    AdornerLayer.GetAdornerLayer(_currentDragIndicatorParent)?.Remove(_dockingHighlightAdorner);
                _dockingHighlightAdorner = null;
                return;
            }

            if (_currentDragIndicatorParent == null)
                return;

            if (_dockingHighlightAdorner == null)
            {
                _dockingHighlightAdorner = new DockingHighlightAdorner(_currentDragIndicatorParent);
                AdornerLayer.GetAdornerLayer(_currentDragIndicatorParent)?.Add(_dockingHighlightAdorner);
            }

            _dockingHighlightAdorner.DragHighlightPosition = _dockingIndicator.DragHighlightPosition.Value;
        }

        /// <summary>
        /// Shows the indicator window centred over the parent, unless it already is.
        /// </summary>
        private static void ShowDragIndicators(FrameworkElement parent)
        {
            if (_currentDragIndicatorParent == parent)
                return;

            DragDockIndicators.Close();
            _currentDragIndicatorParent = parent;
            DragDockIndicators.VerticalAlignment = VerticalAlignment.Center;
            DragDockIndicators.HorizontalAlignment = HorizontalAlignment.Center;
            DragDockIndicators.Show(parent, false, false);
        }
    }
}
