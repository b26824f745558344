/*
 * Drag-and-drop behavior for an Infragistics DragSource that lets tree nodes be dropped into the
 * main window's dock manager as panes, or reorders graph nodes inside their list box. DragStart
 * checks the node, stores it as the drag data, captures the mouse to the main window and hooks the
 * window's key and mouse-move events and the drag popup's Opened event. DragOver decides at each
 * position whether the drop would be a list reorder, shown by a named indicator element inside the
 * target ListBoxItem, or a dock-manager drop, shown by dock indicators. Drop and DragEnd both call
 * OnObjectDrop, and the static tri-state _dragDropCompleted flag lets it act only once per drag.
 * That flag and the cached dock manager are static, so every instance shares them.
 */
using Infragistics.DragDrop;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Windows.DockManager;
using PRIVARA.Extensions;
using PRIVARA.UiCore.Interfaces;
using Infragistics.Windows.Controls;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Behaviors.DragDropNew;
using PRIVARA.Utilities;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;
using PRIVARA.Common;

namespace PRIVARA.Behaviors.Form
{
    public class DropFromDragSourceBehavior : BehaviorBase<DragSource>
    {
        #region Variables 
        /// <summary>
        /// Main window's dock manager, filled on first successful read of DockManager and shared by
        /// all instances.
        /// </summary>
        private static XamDockManager _dockManager;
        /// <summary>
        /// Null when no drag is running, false while a started drag is not yet handled, true once
        /// OnObjectDrop has run or Escape was pressed; OnObjectDrop returns early when it is true.
        /// </summary>
        private static bool? _dragDropCompleted;
        /// <summary>
        /// The one indicator element currently made visible inside a ListBoxItem, so it can be
        /// collapsed again.
        /// </summary>
        private FrameworkElement _dragMoveItemIndicator;
        #endregion

        #region Get event handlers
        /// <summary>
        /// Escape during an active drag sets the flag to true, so the OnObjectDrop call at DragEnd
        /// returns without adding or moving anything; outside a drag the flag is null and stays
        /// null.
        /// </summary>
        private static void OnPreviewWindowKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape)
            {
                return;
            }

            if (_dragDropCompleted == false)
            {
                _dragDropCompleted = true;
            }
        }
        #endregion

        #region Drag Move Target Indicator Methods
        /// <summary>
        /// Collapses any earlier indicator and shows the new one; passing the element already shown
        /// does nothing, and passing null only clears.
        /// </summary>
        private void SetDragMoveIndicator(FrameworkElement element)
        {
            if (_dragMoveItemIndicator != null && _dragMoveItemIndicator == element)
            {
                return;
            }

            ClearDragMoveIndicator();
            if (element != null)
            {
                element.Visibility = Visibility.Visible;
                _dragMoveItemIndicator = element;
            }
        }
        
        private void ClearDragMoveIndicator()
        {
            if (_dragMoveItemIndicator != null)
            {
                _dragMoveItemIndicator.Visibility = Visibility.Collapsed;
                _dragMoveItemIndicator = null;
            }
        }
        #endregion

        /// <summary>
        /// Clears the dock indicators only when a dock manager could be resolved.
        /// </summary>
        private static void ClearDockManagerIndicators()
        {
            if (DockManager != null)
            {
                DockManager.ClearDockIndicators();
            }
        }

        #region Variables
        /// <summary>
        /// Set by DragLeave and cleared by DragEnter; the main window's mouse-move handler uses it
        /// to clear dock indicators once the pointer is outside the window.
        /// </summary>
        private bool _dragOutsideMainWindow;
        /// <summary>
        /// ListBoxItem found under the pointer by the last DragOver; when set, OnObjectDrop treats
        /// a graph node drop as a reorder, not a dock add.
        /// </summary>
        private ListBoxItem _dragTargetItem;
        /// <summary>
        /// True when the last DragOver found the pointer below the last item, so the drop moves the
        /// node to the end.
        /// </summary>
        private bool _dragIsBelowLastItem;

        /// <summary>
        /// Resolved only if the main window implements IDockParent; otherwise it stays null and the
        /// lookup is tried again on the next read.
        /// </summary>
        public static XamDockManager DockManager
        {
            get
            {
                if (_dockManager == null && Application.Current != null && Application.Current.MainWindow is IDockParent)
                {
                    _dockManager = ((IDockParent)Application.Current.MainWindow).Dm;
                }
                return _dockManager;
            }
        }
        #endregion

        #region Base Class Overrides
        /// <summary>
        /// Every handler added here is removed again in OnDetaching.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DragStart += AssociatedObjectDragStart;

            AssociatedObject.DragEnter += AssociatedObjectDragEnter;
            AssociatedObject.DragLeave += AssociatedObjectDragLeave;
            AssociatedObject.DragOver += AssociatedObjectDragOver;
            AssociatedObject.DragCancel += AssociatedObjectDragCancel;
            AssociatedObject.DragEnd += AssociatedObjectDragEnd;
            AssociatedObject.Drop += AssociatedObjectDrop;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DragStart -= AssociatedObjectDragStart;

            AssociatedObject.DragEnter -= AssociatedObjectDragEnter;
            AssociatedObject.DragLeave -= AssociatedObjectDragLeave;
            AssociatedObject.DragOver -= AssociatedObjectDragOver;
            AssociatedObject.DragCancel -= AssociatedObjectDragCancel;
            AssociatedObject.DragEnd -= AssociatedObjectDragEnd;
            AssociatedObject.Drop -= AssociatedObjectDrop;
        }
        #endregion

        #region Associated Object Event Handlers

        /// <summary>
        /// Reorder state is reset first so a target from an earlier drag cannot leak into this one;
        /// each cancel below returns before the flag, mouse capture and window hooks are set up.
        /// </summary>
        private void AssociatedObjectDragStart(object sender, DragDropStartEventArgs e)
        {
            _dragTargetItem = null;
            _dragIsBelowLastItem = false;
            _dragMoveItemIndicator = null;

            // Auto-detection feature: Drag and Drop from Test Type/Test Series to PSD 
            // should not be enabled when no case is open as there will not be an active view to add to. 
            if (CurrentCaseCl.Instance?.CaseId <= 0)
            {
                e.Cancel = true;
                return;
            }

            // A drag started without the left button held down is cancelled before capture and
            // window hooks are set up.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                e.Cancel = true;
                return;
            }

            var element = e.DragSource as FrameworkElement;
            if (element != null)
            {
                // A form node whose ControlId already has a pane in view is refused; for other
                // nodes, a graph node is refused when a graph pane's trimmed string header equals
                // its Text.
                if (element.DataContext is TreenodeViewModel)
                {
                    var model = element.DataContext as TreenodeViewModel;

                    var objModel = model.Model;

                    var fcl = objModel as ViewFormsCl;
                    if (fcl != null)
                    {
                        // don't allow dragging into the application twice
                        if (ViewManager.PanesInView.Any(x => x.ControlId == fcl.ControlId))
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                    else
                    {
                        // This cast is on the view model itself, not on its Model.
                        var gcl = model as GraphnodeViewModel;
                        if (gcl != null)
                        {
                            // don't allow dragging already dragged graph into the application twice
                            if (ViewManager.PanesInView.Any(x => x.AddedType == FormTypeEnum.Graph && x.Pane.Header is string && x.Pane.Header.ToString().Trim() == (gcl).Text))
                            {
                                e.Cancel = true;
                                return;
                            }
                        }
                    }

                    // A node still in the middle of being added cannot be dragged again.
                    if (model.IsBeingAdded)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // set the form info to the DragEventArgs.Data for use during the drag operation
                    e.Data = model;
                }
            }
            // Marks the drag as started but not handled; Escape, OnObjectDrop and DragEnd all read
            // this.
            _dragDropCompleted = false;
            _dragOutsideMainWindow = false;

            // Capturing to the main window keeps its PreviewMouseMove firing for the whole drag;
            // DragEnd releases the capture and removes both hooks.
            Mouse.Capture(Application.Current.MainWindow);
            Application.Current.MainWindow.PreviewKeyDown += OnPreviewWindowKeyDown;
            Application.Current.MainWindow.PreviewMouseMove += OnMainWindowPreviewMouseMove;

            // The popup handler removes itself once it has found the drag visual.
            var popup = DragDropManager.DragPopup as Popup;
            if (popup != null)
            {
                popup.Opened += DragPopupOpened;
            }
        }

        /// <summary>
        /// After undoing the hooks, a drag that was started still gets OnObjectDrop here, which
        /// returns at once if Drop or Escape already set the flag to true; the flag then goes back
        /// to null and all indicators are cleared.
        /// </summary>
        private void AssociatedObjectDragEnd(object sender, DragDropEventArgs e)
        {
            DragHelper.DisposeDragVisuals();
            _dragOutsideMainWindow = false;

            Application.Current.MainWindow.PreviewKeyDown -= OnPreviewWindowKeyDown;
            Application.Current.MainWindow.PreviewMouseMove -= OnMainWindowPreviewMouseMove;

            // Capture is released only if the main window still holds it.
            if (Mouse.Captured == Application.Current.MainWindow)
            {
                Mouse.Capture(null);
            }

            if (_dragDropCompleted.HasValue)
            {
                OnObjectDrop(e);
                _dragDropCompleted = null;
                e.OperationType = null;
                ClearDockManagerIndicators();
                ClearDragMoveIndicator();
            }
        }

        /// <summary>
        /// If the flag is true it is reset to null, so DragEnd skips drop handling; a false flag is
        /// left, so DragEnd still calls OnObjectDrop.
        /// </summary>
        private void AssociatedObjectDragCancel(object sender, DragDropEventArgs e)
        {
            if (_dragDropCompleted == true)
            {
                _dragDropCompleted = null;
                e.OperationType = null;
            }
            ClearDockManagerIndicators();
            ClearDragMoveIndicator();
        }


        private void AssociatedObjectDragEnter(object sender, DragDropCancelEventArgs e)
        {
            _dragOutsideMainWindow = false;
        }

        /// <summary>
        /// Marks the pointer as having left the drag area; the indicator in the list is hidden.
        /// </summary>
        private void AssociatedObjectDragLeave(object sender, DragDropEventArgs e)
        {
            e.OperationType = OperationType.Move;
            _dragOutsideMainWindow = true;
            ClearDragMoveIndicator();
        }

        /// <summary>
        /// The reorder target is cleared on every call, so only the position at the last DragOver
        /// counts at drop time.
        /// </summary>
        private void AssociatedObjectDragOver(object sender, DragDropMoveEventArgs e)
        {
            _dragTargetItem = null;
            _dragIsBelowLastItem = false;
            var sourceElement = e.OriginalDragSource as FrameworkElement;
            if (sourceElement == null)
            {
                return;
            }

            var target = e.DropTarget as FrameworkElement;
            if (target == null)
            {
                return;
            }

            var sourceData = e.Data as TreenodeViewModel;
            if (sourceData == null)
            {
                e.OperationType = null;
                ClearDockManagerIndicators();
                return;
            }

            // Empty graph slots can never be dragged; for other graph nodes a hit on the source's
            // ListBox means a reorder.
            if (sourceData is GraphnodeViewModel)
            {
                if (((GraphnodeViewModel)sourceData).IsEmptySlot)
                {
                    e.OperationType = OperationType.DropNotAllowed;
                    return;
                }
                var listBox = sourceElement.GetVisualParent<ListBox>();
                if (listBox != null)
                {
                    var mousePoint = e.GetPosition(listBox);
                    var result = VisualTreeHelper.HitTest(listBox, mousePoint);
                    if (result != null)
                    {
                        e.OperationType = OperationType.Move;
                        ClearDockManagerIndicators();

                        FrameworkElement moveItemIndicator = null;
                        // Default is the above-item indicator; it becomes the below-item one when
                        // the pointer is past the last item, and the over-item one when the target
                        // is an empty slot.
                        string indicatorName = "DragAboveItemIndicator"; //indicator to look for based on hit test

                        _dragTargetItem = result.VisualHit.FindAncestor<ListBoxItem>();
                        if (_dragTargetItem == null)
                        {
                            // No ListBoxItem was hit, e.g. the pointer is in the blank area of the
                            // list; only the space below the last item still counts as a target.
                            _dragTargetItem = DragIsBelowLastItem(listBox, mousePoint);
                            if (_dragTargetItem == null)
                            {
                                e.OperationType = OperationType.DropNotAllowed;
                                return;
                            }
                            indicatorName = "DragBelowItemIndicator";
                            _dragIsBelowLastItem = true;
                        }

                        var itemData = _dragTargetItem.DataContext as GraphnodeViewModel;
                        if (itemData == null)
                        {
                            e.OperationType = OperationType.DropNotAllowed;
                            return;
                        }
                        
                        // Dropping on an empty slot replaces it, so the below-last-item move is
                        // turned off even if it was chosen above.
                        if (itemData.IsEmptySlot)
                        {
                            indicatorName = "DragOverItemIndicator";
                            _dragIsBelowLastItem = false;
                        }

                        moveItemIndicator = _dragTargetItem.GetDescendantByName(indicatorName);
                        SetDragMoveIndicator(moveItemIndicator);
                        return;
                    }
                }

                // Pointer is not over the list box, so the reorder indicator is hidden and the
                // dock-manager check below runs.
                ClearDragMoveIndicator();
            }

            XamDockManager dockManager = null;

            // A ToolWindow's dock manager comes from its Tag, or else from the attached dock
            // manager; only the main window's dock manager counts.
            if (target is ToolWindow)
            {
                dockManager = target.Tag as XamDockManager;
                if (dockManager == null)
                {
                    dockManager = XamDockManager.GetDockManager(target);
                }
            }
            else if (target is XamDockManager)
            {
                dockManager = (XamDockManager) target;
            }

            if (dockManager != null && dockManager == DockManager)
            {
                e.OperationType = OperationType.Move;

                // When the visible dock-indicator overlay is under the pointer, it becomes the
                // target so DragWithinDockManager can react to the indicator.
                if (XamDockManagerExtension.DragDockIndicators != null && XamDockManagerExtension.DragDockIndicators.IsVisible 
                    && MouseIsOverElement(XamDockManagerExtension.DragDockIndicators, e))
                {
                    target = XamDockManagerExtension.DragDockIndicators;
                }
                dockManager.DragWithinDockManager(e, target);   //update dock indicators
            }
        }


        /// <summary>
        /// Strict bounds: a point on an edge is outside, e.g. with width 100, X = 100 does not
        /// count.
        /// </summary>
        private bool MouseIsOverElement(FrameworkElement element, DragDropMoveEventArgs e)
        {
            var point = e.GetPosition(element);
            return (point.X > 0 && point.Y > 0 && point.X < element.ActualWidth && point.Y < element.ActualHeight);
        }

        /// <summary>
        /// Any exception thrown by OnObjectDrop is caught here and does not propagate into the drag
        /// framework's Drop event.
        /// </summary>
        private void AssociatedObjectDrop(object sender, DropEventArgs e)
        {
            try
            {
                OnObjectDrop(e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets the flag to true before any checks, so the second call in a drag (Drop, then
        /// DragEnd) returns at once.
        /// </summary>
        private void OnObjectDrop(DragDropEventArgs e)
        {
            if (_dragDropCompleted == true)
            {
                return;
            }

            _dragDropCompleted = true;
            if (e.OperationType == OperationType.DropNotAllowed)
            {
                ClearDockManagerIndicators();
                return;
            }

            if (!(e.OriginalDragSource is FrameworkElement))
            {
                e.OperationType = null;
                ClearDockManagerIndicators();
                return;
            }
            
            var dragTarget = e.Data as TreenodeViewModel;

            if (dragTarget == null)
            {
                e.OperationType = null;
                ClearDockManagerIndicators();
                return;
            }

            if (dragTarget.IsBeingAdded)
            {
                e.OperationType = null;
                ClearDockManagerIndicators();
                return;
            }

            // Reorder path: needs a target item from DragOver; a past-the-end drop calls
            // MoveToEnd, otherwise the node moves to the target item's graph node.
            if (_dragTargetItem != null && dragTarget is GraphnodeViewModel)
            {
                e.OperationType = null;
                ClearDockManagerIndicators();
                ClearDragMoveIndicator();

                var slotData = (GraphnodeViewModel) dragTarget;

                if (slotData.IsEmptySlot)
                {
                    return;
                }

                if (_dragIsBelowLastItem)
                {
                    slotData.MoveToEnd();
                    return;
                }

                var eventData = _dragTargetItem.DataContext as GraphnodeViewModel;
                if (eventData == null)
                {
                    return;
                }
                slotData.MoveToTarget(eventData);
                return;
            }
            
            // Frm330 preparing the dragTarget data for Drag & Drop operation.
            dragTarget.IsUsed = true;


            var args = new PhdEventArgs<string>("Add Form To View", new FormToDockManagerDragData
                       {
                           Form = dragTarget.Model,
                           DropEvent = e
                       });

            ViewFormsViewModel.Instance.EventMgr.Fire("Form_AddingToView2", this, args);
        }

        /// <summary>
        /// Acts only while a drag is running and the left button is held; it moves the drag visual
        /// and clears dock indicators once after DragLeave if the pointer is now outside the main
        /// window.
        /// </summary>
        private void OnMainWindowPreviewMouseMove(object sender,MouseEventArgs e)
        {
            if (CurrentCaseCl.Instance?.CaseId <= 0)
            {
                ClearDockManagerIndicators();
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed ||!_dragDropCompleted.HasValue)
            {
                return;
            }

            DragHelper.CorrectDragVisualOffsetOnScreen(true);
            if (_dragOutsideMainWindow && DragIsOutsideMainWindow())
            {
                _dragOutsideMainWindow = false;
                ClearDockManagerIndicators();
            }
        }

        /// <summary>
        /// The handler stays subscribed when no case is open and only unsubscribes after it handles
        /// a popup.
        /// </summary>
        private void DragPopupOpened(object sender, EventArgs e)
        {
            // Auto-detection feature: Drag and Drop from Test Type/Test Series to PSD
            // should not be enabled when no case is open as there will not be an active view to add to. 
            if (CurrentCaseCl.Instance?.CaseId <= 0)
            {
                return;
            }

            var popup = sender as Popup;
            if (popup == null)
            {
                return;
            }
            popup.Opened -= DragPopupOpened;

            DragHelper.InitializeDragVisual(GetDragVisual(popup));
        }

        /// <summary>
        /// Looks up the element named "gridInDragTemplate" from the DragTemplate inside the popup's
        /// ContentPresenter; returns null without a template or presenter.
        /// </summary>
        private FrameworkElement GetDragVisual(Popup popup)
        {
            if (popup == null || AssociatedObject.DragTemplate == null)
            {
                return null;
            }

            var contentPresenter = popup.Child.FindVisualChild<ContentPresenter>();
            return contentPresenter == null ? null : AssociatedObject.DragTemplate.FindName("gridInDragTemplate", contentPresenter) as FrameworkElement;
        }

        /// <summary>
        /// Edges count as outside here, e.g. X = 0 or X equal to ActualWidth.
        /// </summary>
        private bool DragIsOutsideMainWindow()
        {
            var mousePoint = Mouse.GetPosition(Application.Current.MainWindow);
            return (mousePoint.X <= 0 || mousePoint.Y <= 0 || mousePoint.X >= Application.Current.MainWindow.ActualWidth || mousePoint.Y >= Application.Current.MainWindow.ActualHeight);
        }
        
        /// <summary>
        /// Returns the last item's container when the pointer is at or below its bottom edge in
        /// list coordinates, e.g. last item top 80 and height 20 gives bottom 100, so Y = 105
        /// returns it and Y = 95 gives null; also null when the list is empty or the container is
        /// not generated.
        /// </summary>
        private ListBoxItem DragIsBelowLastItem(ListBox listBox, Point mousePoint)
        {
            if (listBox == null || !listBox.HasItems)
            {
                return null;
            }
            var lastItem = listBox.ItemContainerGenerator.ContainerFromIndex(listBox.Items.Count - 1) as ListBoxItem;
            if (lastItem == null)
            {
                return null;
            }
            
            var lastItemBottomPoint = lastItem.TranslatePoint(new Point(0, lastItem.ActualHeight), listBox);

            return mousePoint.Y >= lastItemBottomPoint.Y ? lastItem : null;
        }
        #endregion
    }
}
