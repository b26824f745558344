#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Windows.Editors;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls.Windows.Adorners;
using PRIVARA.Controls.Windows.Surface;
using PRIVARA.Core.Extensions;
using PRIVARA.Utilities.Extensions;

#endregion

namespace PRIVARA.Controls.Windows.Handlers
{
    /// <summary>
    /// Handel mouse action in the designer window
    /// </summary>
    public class MouseHandler
    {
        /// <summary>
        /// Minimum size of one cell
        /// </summary>
        private const int MinimumCellSize = 10;

        /// <summary>
        /// Safe distance for mouse movement
        /// </summary>
        private const double ClickTolerance = 3.0;

        #region Private Members

        /// <summary>
        /// Designer panel
        /// </summary>
        private ItemsControl _surface;

        /// <summary>
        /// Designer view model
        /// </summary>
        private readonly DesignSurfaceViewModel _surfaceViewModel;

        /// <summary>
        /// Mouse position in the surface at last left mouse button down event
        /// </summary>
        private Point _lastLeftMouseDownPosition = new Point(-1, -1);

        /// <summary>
        /// Mouse position at last drag operation
        /// </summary>
        private Point _lastDragPosition = new Point(-1, -1);

        /// <summary>
        /// The DependencyObject selected at last mouse down event
        /// </summary>
        private DependencyObject _controlUnderMouseDown;

        /// <summary>
        /// Mouse offsets of the selected elements taking part in the drag operation
        /// </summary>
        private readonly Dictionary<FrameworkElement, Point> _selectionOffsets = new Dictionary<FrameworkElement, Point>();

        /// <summary>
        /// Does the mouse down event happen over a control
        /// </summary>
        private bool _didMouseDownHappenOnControl;

        /// <summary>
        /// Is the left mouse button pressed
        /// </summary>
        private bool _isLeftMouseButtonPressed;

        /// <summary>
        /// Is the designer in lasso mode
        /// </summary>
        private bool _lassoModeEntered;

        /// <summary>
        /// Bounds of the union of all selected controls
        /// </summary>
        private Rect _dragBounds;

        /// <summary>
        /// Is the designer in move mode
        /// </summary>
        private bool _moveModeEntered;

        /// <summary>
        /// Lasso adorner for showing lasso selection
        /// </summary>
        private LassoAdorner _lassoAdorner;

        /// <summary>
        /// Container adorner for showing the container we are hovering over
        /// </summary>
        private OutlineAdorner _containerAdorner;

        #endregion

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="designerViewModel"></param>
        public MouseHandler(DesignSurfaceViewModel designerViewModel)
        {
            _surfaceViewModel = designerViewModel;
            _surface = _surfaceViewModel.Surface.As<ItemsControl>();
        }

        /// <summary>
        /// Set surface
        /// </summary>
        /// <param name="itemsControl"></param>
        public void SetSurface(ItemsControl itemsControl)
        {
            _surface = itemsControl;
        }

        #region Event Handlers

        /// <summary>
        /// Mouse Down Event
        /// Records the position of mouse down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;

            _isLeftMouseButtonPressed = true;

            // Both mode flags are reset on every left press so MouseMove and MouseUp decide
            // between lasso, move and click only from this gesture.
            _lassoModeEntered = false;
            _moveModeEntered = false;
            _lastLeftMouseDownPosition = e.GetPosition(_surface);

            // Set variables to indiacte if the mouse down happen over a control or not
            // If it happens over a control we prepare for drag operation and if it happens over empty surface we prepare for lasso selection
            _didMouseDownHappenOnControl = IsMouseOverControl(_lastLeftMouseDownPosition);

            if (_didMouseDownHappenOnControl)
            {
                _controlUnderMouseDown = SurfaceUtilities.GetClickedObject(_lastLeftMouseDownPosition, _surface, false);

                // Seeding the drag position only matters for an already-selected control.
                // Otherwise UpdateSelectionDragData sets it once the move starts.
                if (_surfaceViewModel.SelectedObjects.Contains(_controlUnderMouseDown))
                    _lastDragPosition = _lastLeftMouseDownPosition;
            }
        }

        /// <summary>
        /// Mouse Up Event
        /// If the mouse is up on empty area finish lasso selection
        /// If up over a control finish move operation and snap the moved elements to their nerest grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse button that was released is no longer pressed
            _isLeftMouseButtonPressed = false;

            var currentMousePosition = e.GetPosition(_surface);

            // The mouse was not moved outside the safe area around the left mouse down position
            // This is a click
            var isClick = currentMousePosition.X >= _lastLeftMouseDownPosition.X - ClickTolerance &&
                          currentMousePosition.X <= _lastLeftMouseDownPosition.X + ClickTolerance &&
                          currentMousePosition.Y >= _lastLeftMouseDownPosition.Y - ClickTolerance &&
                          currentMousePosition.Y <= _lastLeftMouseDownPosition.Y + ClickTolerance;

            // Mouse is in click mode
            if (isClick && !_moveModeEntered)
            {
                // A lasso that was started but released near its origin still finishes as a lasso
                // selection instead of being treated as a click.
                if (!_lassoModeEntered)
                    LocationClick(sender, e);
                else
                    FinishLassoSelection();
            }
            else if (_lassoModeEntered)
            {
                FinishLassoSelection();
            }
            else if (_moveModeEntered)
            {
                // Capture taken when the move started is released here before any reparenting.
                Mouse.Capture(null);

                // If we are going to reparent the control show that
                if (!_surfaceViewModel.SelectedObjects.Any(element => !DesignTime.CanBeMoved(element) || DesignTime.IsLocked(element)))
                {
                    if (_containerAdorner != null && SurfaceUtilities.IsEmbeddableContainerElement(_containerAdorner.AdornedElement))
                    {
                        foreach (var item in _selectionOffsets)
                        {
                            RelocateItemToContainer(item.Key, _containerAdorner.AdornedElement as FrameworkElement);
                        }
                    }
                }

                // Z-indexes are restored before the offsets are cleared, because
                // ClearSelectionDragData walks _selectionOffsets to lower them.
                ClearSelectionDragData();

                RemoveContainerDropHighlight();
                _dragBounds = Rect.Empty;
                _selectionOffsets.Clear();

                _surfaceViewModel.Designer.UpdatePropertiesOnSelectionChanged();
            }

            // This runs on every release, so a lasso left over from a move or an unfinished lasso
            // selection is always removed.
            RemoveSelectionLasso();

            foreach (var item in _surfaceViewModel.SelectedObjects)
            {
                // Snapping applies to every selected object after any release, including a plain
                // click, not only to objects that were moved.
                SnapToGrid(item.As<UIElement>());
            }

            // Resetting to (-1,-1) marks that no press is being tracked.
            _lastLeftMouseDownPosition = new Point(-1, -1);

            // Reset cursor based on what the cursor was before
            if (Mouse.OverrideCursor == Cursors.No || Mouse.OverrideCursor == Cursors.Hand)
            {
                MouseManager.SetCursor(false);
            }
        }

        /// <summary>
        /// Mouse Move Event
        /// If mouse down happened outside any control and the mouse moved start lasso operation or continue it
        /// If mouse down happened inside a control and the mouse moved start move operation or continue it
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isLeftMouseButtonPressed)
                return;

            var currentMousePosition = e.GetPosition(_surface);

            // Until a mode is entered, movement within the click tolerance is ignored. Once lasso
            // or move mode starts, every move is processed even near the press point.
            if (currentMousePosition.X <= _lastLeftMouseDownPosition.X + ClickTolerance &&
                currentMousePosition.X >= _lastLeftMouseDownPosition.X - ClickTolerance &&
                currentMousePosition.Y <= _lastLeftMouseDownPosition.Y + ClickTolerance &&
                currentMousePosition.Y >= _lastLeftMouseDownPosition.Y - ClickTolerance &&
                !_lassoModeEntered &&
                !_moveModeEntered)
            {
                return;
            }

            // Did mouse down happen on control
            if (!_didMouseDownHappenOnControl)
            {
                if (!_lassoModeEntered)
                {
                    _lassoModeEntered = true;

                    // Get the adorner layer
                    var adornerLayer = AdornerLayer.GetAdornerLayer(_surface);

                    if (adornerLayer != null)
                    {
                        _lassoAdorner = new LassoAdorner(_surface, _lastLeftMouseDownPosition, true);
                        adornerLayer.Add(_lassoAdorner);
                        // Releasing first and then capturing the surface keeps moves and the
                        // release routed to the surface even when the cursor leaves it while
                        // dragging.
                        Mouse.Capture(null);
                        Mouse.Capture(_surface, CaptureMode.Element);
                    }
                }

                // To avoid lasso starting to move towad the point it was last on in Mouse Move event
                if (_lassoAdorner != null)
                    _lassoAdorner.BottomRight = currentMousePosition;
            }
            else
            {
                // While a resize is in progress, move handling is skipped so both operations do
                // not change the same element.
                if (_surfaceViewModel.IsResizing)
                    return;

                if (!_moveModeEntered)
                {
                    _moveModeEntered = true;
                    Mouse.Capture(null);
                    Mouse.Capture(_surface, CaptureMode.Element);

                    // Start move operation only if there is a control was hit in mouse down event
                    if (_controlUnderMouseDown != null)
                    {
                        // If the control under mouse down event was not already selected we clear selection and select it
                        if (!_surfaceViewModel.SelectedObjects.Contains(_controlUnderMouseDown))
                        {
                            var shift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
                            var ctrl = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

                            // Holding Shift or Ctrl while dragging an unselected control adds it
                            // to the selection. Otherwise it replaces the selection.
                            _surfaceViewModel.Select(_controlUnderMouseDown, shift || ctrl);
                        }

                        UpdateSelectionDragData(e);
                    }
                }

                // Moving is blocked for the whole selection if any member is locked or cannot be
                // moved.
                if (_surfaceViewModel.SelectedObjects.Any(element => !DesignTime.CanBeMoved(element) || DesignTime.IsLocked(element)))
                    return;

                // Moving is also blocked while the selection spans more than one container.
                if (_surfaceViewModel.SelectionIsInDifferentContainers())
                    return;

                Mouse.OverrideCursor = Cursors.Hand;

                // Make sure we stay with the Surface while doing the move operation
                ValidatePosition(ref currentMousePosition);

                // Move selected controls to new position
                foreach (var item in _selectionOffsets)
                {
                    var element = item.Key;
                    if (element == null || DesignTime.IsLocked(element) || !DesignTime.CanBeMoved(element))
                        continue;

                    var currentParentPosition = ConvertPositionToParentCoordinates(element, currentMousePosition);
                    var mouseClickOffset = new Point(currentParentPosition.X - item.Value.X, currentParentPosition.Y - item.Value.Y);

                    element.SetLeft(mouseClickOffset.X);
                    element.SetTop(mouseClickOffset.Y);
                }

                // The view model is refreshed from the elements after each move step so it always
                // matches their positions.
                _surfaceViewModel.Designer.RefreshViewModelFromUiElement();
            }
        }

        #endregion

        #region Select/Move/Resize

        /// <summary>
        /// Clear all move operation Data. Called after a move operation is finished or lasso selection has been made
        /// </summary>
        private void ClearSelectionDragData()
        {
            if (_selectionOffsets.Any())
            {
                foreach (var item in _selectionOffsets)
                {
                    // This undoes the +1 Z-index that RelocateItemToSurface gave each dragged
                    // element, so every element added to _selectionOffsets must have gone through
                    // that method exactly once.
                    Panel.SetZIndex(item.Key, Panel.GetZIndex(item.Key) - 1);
                }

                _selectionOffsets.Clear();
            }
        }

        /// <summary>
        /// Update move operation Data. Called only when the designer enters move mode
        /// </summary>
        /// <param name="e"></param>
        private void UpdateSelectionDragData(MouseEventArgs e)
        {
            _selectionOffsets.Clear();
            _lastDragPosition = e.GetPosition(_surface);

            // If any member cannot be moved, no offsets are stored and _dragBounds is emptied,
            // which makes ValidatePosition return early.
            if (_surfaceViewModel.SelectedObjects.Any(element => !DesignTime.CanBeMoved(element) || DesignTime.IsLocked(element)))
            {
                _dragBounds = Rect.Empty;
                return;
            }

            // Pick and store the first element with it's offset by the selection point
            var firstDependencyObject = _surfaceViewModel.SelectedObjects.FirstOrDefault() as FrameworkElement;

            if (firstDependencyObject == null)
            {
                _dragBounds = Rect.Empty;
                return;
            }

            // The stored offset is the mouse position relative to the element itself, so during
            // the move the element's new left/top is the mouse position in parent coordinates
            // minus this offset, which keeps the grab point under the cursor.
            _selectionOffsets.Add(firstDependencyObject, e.GetPosition(firstDependencyObject));
            // _dragBounds starts as the first element's surface rectangle and grows by union with
            // each other element. Elements at (10,10,50x20) and (100,40,30x30) give (10,10) to
            // (130,70).
            _dragBounds = GetElementSurfaceBounds(firstDependencyObject);
            // Bounds are read before relocation because GetElementSurfaceBounds transforms through
            // the element's current parent, and after relocation the element is placed at those
            // same surface coordinates.
            RelocateItemToSurface(firstDependencyObject, _dragBounds);

            // Pick and store all other elements similary
            foreach (var item in _surfaceViewModel.SelectedObjects.Skip(1))
            {
                if (item is FrameworkElement element)
                {
                    var surfaceBounds = GetElementSurfaceBounds(element);

                    _selectionOffsets.Add(element, e.GetPosition(element));
                    // Rect.Union mutates the field in place, which works here because _dragBounds
                    // is a field and not a copy.
                    _dragBounds.Union(surfaceBounds);
                    RelocateItemToSurface(element, surfaceBounds);
                }
            }

            SetSelectionLasso();
        }

        /// <summary>
        /// Move element to the Surface for the operation to happen on it
        /// </summary>
        /// <param name="element"></param>
        /// <param name="dimensions"></param>
        private void RelocateItemToSurface(FrameworkElement element, Rect dimensions)
        {
            if (element == null)
                return;

            Panel.SetZIndex(element, Panel.GetZIndex(element) + 1);

            // Elements whose parent is not a Visual, or that already sit directly on the surface,
            // are not moved, but their Z-index has already been raised above so
            // ClearSelectionDragData can lower it again for every entry in _selectionOffsets.
            if (!(element.Parent is Visual parentVisual) || parentVisual == _surface)
            {
                return;
            }

            if (parentVisual is Panel panel)
            {
                panel.Children.Remove(element);
            }
            else if (parentVisual is ChildItemsContainer childItemsContainer)
            {
                childItemsContainer.Items.Remove(element);
            }
            else if (parentVisual is ItemsContainer itemsContainer)
            {
                itemsContainer.Items.Remove(element);
            }
            else
            {
                // don't handle ItemsControl
                return;
            }

            // The element is lifted onto the surface for the duration of the drag so it can move
            // across container boundaries. It is put back into a container only if one is
            // highlighted when the mouse is released.
            _surface.Items.Add(element);
            element.SetDimensions(dimensions);
        }

        /// <summary>
        /// Move element from the Surface to it's new container at the end of the operation
        /// </summary>
        /// <param name="element"></param>
        /// <param name="targetParent"></param>
        private void RelocateItemToContainer(FrameworkElement element, FrameworkElement targetParent)
        {
            try
            {
                if (targetParent == null)
                    return;

                var parentContainerContentPresenter = SurfaceUtilities.GetContainerContentElement(targetParent);

                if (parentContainerContentPresenter == null)
                    return;

                if (!(parentContainerContentPresenter is ChildItemsContainer) && !(parentContainerContentPresenter is Panel))
                    return;

                // When the drop target is the element's current container, the element is not
                // removed and re-added, and only its position is converted back into that
                // container's coordinates.
                var AlreadyInThisParent = element.Parent == parentContainerContentPresenter;

                // Get the surface bounds of the control before it is moved
                var elementSurfaceBounds = GetElementSurfaceBounds(element);

                // Make changes hapening to the screen visual

                if (AlreadyInThisParent == false)
                {
                    // Remove the element from the Surface
                    var dependencyObject = element.Parent;
                    if (dependencyObject is Panel panel)
                    {
                        panel.Children.Remove(element);
                    }
                    else if (dependencyObject is ChildItemsContainer childItemsContainer)
                    {
                        childItemsContainer.Items.Remove(element);
                    }
                    else if (dependencyObject is ItemsContainer itemsContainer)
                    {
                        itemsContainer.Items.Remove(element);
                    }
                    // Add the control to it's new parent
                    if (element.Parent == null)
                    {
                        if (parentContainerContentPresenter is Panel panel2)
                        {
                            panel2.Children.Add(element);
                        }
                        else if (parentContainerContentPresenter is ChildItemsContainer childItemsContainer2)
                        {
                            childItemsContainer2.Items.Add(element);
                        }
                    }
                }

                // Set the bounds of the element to it's surface bounds
                var parentCoordinates = ConvertPositionToParentCoordinates(element, elementSurfaceBounds.TopLeft);
                elementSurfaceBounds.X = parentCoordinates.X;
                elementSurfaceBounds.Y = parentCoordinates.Y;

                element.SetDimensions(elementSurfaceBounds);
            }
            catch (Exception e) { LogCl.Instance.GuiLogError(e); }
        }

        /// <summary>
        /// Returns a rect of the element relative to the designer surface
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private Rect GetElementSurfaceBounds(FrameworkElement element)
        {
            // The element must be a visual descendant of _surface, or TransformToAncestor throws.
            var topLeft = element.TransformToAncestor(_surface).Transform(new Point(0, 0));
            return new Rect(topLeft.X, topLeft.Y, element.GetWidth(), element.GetHeight());
        }

        /// <summary>
        /// Convert a point relative to surface to it's correposnding point relative to the element's parent
        /// </summary>
        /// <param name="element"></param>
        /// <param name="surfacePosition"></param>
        /// <returns></returns>
        private Point ConvertPositionToParentCoordinates(FrameworkElement element, Point surfacePosition)
        {
            // For elements placed directly on the surface, surface coordinates are already their
            // parent coordinates.
            if (!(element.Parent is Visual parentVisual) || parentVisual == _surface)
            {
                return surfacePosition;
            }

            return _surface.TransformToDescendant(parentVisual).Transform(surfacePosition);
        }

        /// <summary>
        /// Make sure the selected elements won't go out of the Surface's bounds
        /// </summary>
        /// <param name="newPosition"></param>
        private void ValidatePosition(ref Point newPosition)
        {
            // An empty _dragBounds means no move data exists, so neither container highlighting
            // nor clamping happens.
            if (_dragBounds.IsEmpty || _dragBounds.IsNull())
                return;

            // Is the mouse over another container that contains child containers
            if (SurfaceUtilities.GetContainerAtMousePoint(newPosition, _surface, _surfaceViewModel.SelectedObjects) is UIElement container
               && !_surfaceViewModel.SelectedObjects.Contains(container) && SurfaceUtilities.IsEmbeddableContainerElement(container))
            {
                SetContainerDropHighlight(container);
            }
            else // outline the selected item if mouse is not over a container
            {
                RemoveContainerDropHighlight();
            }

            // The delta is measured from the last accepted drag position, not from the mouse-down
            // point. This lets the clamping below act on the current bounds of the whole
            // selection.
            var delta = new Point(newPosition.X - _lastDragPosition.X, newPosition.Y - _lastDragPosition.Y);

            // Take care of horizontal movement
            if (_dragBounds.Left + delta.X < 0)
            {
                delta.X = -_dragBounds.Left;
                // The mouse position is pulled back by the same amount, so the caller computes
                // element positions from the clamped point and the grab offsets stay consistent.
                newPosition.X = _lastDragPosition.X + delta.X;
            }
            else if (_dragBounds.Right + delta.X > _surface.ActualWidth)
            {
                delta.X = _surface.ActualWidth - _dragBounds.Right;
                newPosition.X = _lastDragPosition.X + delta.X;
            }

            // Take care of vertical movement
            if (_dragBounds.Top + delta.Y < 0)
            {
                delta.Y = -_dragBounds.Top;
                newPosition.Y = _lastDragPosition.Y + delta.Y;
            }
            else if (_dragBounds.Bottom + delta.Y > _surface.ActualHeight)
            {
                delta.Y = _surface.ActualHeight - _dragBounds.Bottom;
                newPosition.Y = _lastDragPosition.Y + delta.Y;
            }

            // Update lasso boundary
            _dragBounds.Offset(delta.X, delta.Y);
            // Storing the clamped position means the next delta is computed from where the
            // selection actually is, so after the cursor has moved past the edge it does not jump
            // on the way back.
            _lastDragPosition = newPosition;
            SetSelectionLasso();
        }

        /// <summary>
        /// Snap element to closest grid
        /// </summary>
        /// <param name="element"></param>
        private void SnapToGrid(UIElement element)
        {
            if (_surfaceViewModel.SnapToGridSelected && _surfaceViewModel.SnapToGridEnabled)
            {
                var x = element.GetLeft();
                // Rounding uses Math.Round's default banker's rounding at exact midpoints. A left
                // of 25 becomes 20, 35 becomes 40, and 27 becomes 30.
                x = Math.Round(x/MinimumCellSize)*MinimumCellSize;
                var y = element.GetTop();
                y = Math.Round(y/MinimumCellSize)*MinimumCellSize;

                element.SetLeft(x);
                element.SetTop(y);
            }
        }

        #endregion

        /// <summary>
        /// Returns true if there's a control on the mouse position
        /// </summary>
        /// <param name="surfacePoint"></param>
        /// <returns></returns>
        private bool IsMouseOverControl(Point surfacePoint) => SurfaceUtilities.GetClickedObject(surfacePoint, _surface, false) != null;

        #region Lasso Methods

        /// <summary>
        /// Called at the end of lasso operation
        /// Selects all controls inside lasso boundary
        /// </summary>
        private void FinishLassoSelection()
        {
            // Get the adorner layer
            var adornerLayer = AdornerLayer.GetAdornerLayer(_surface);

            if (adornerLayer == null)
                return;

            // Clear selection
            var shift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            // Without Shift the lasso replaces the selection. Ctrl is not checked here, unlike for
            // clicks.
            if (!shift)
                _surfaceViewModel.ClearSelection();

            if (_lassoAdorner == null)
                return;

            // Get new selection Data
            var lassoRect = new Rect(_lassoAdorner.TopLeft, _lassoAdorner.BottomRight);

            foreach (var element in _surfaceViewModel.SurfaceElements)
            {
                // The intersection test uses each element's own left and top, so it matches the
                // lasso only for elements whose coordinates are relative to the surface.
                var elementBounds = new Rect(element.GetLeft(), element.GetTop(), element.GetWidth(), element.GetHeight());

                if (lassoRect.IntersectsWith(elementBounds))
                {
                    _surfaceViewModel.Select(element, true);
                }
            }

            adornerLayer.Remove(_lassoAdorner);
            _lassoAdorner = null;
            Mouse.Capture(null);
        }

        /// <summary>
        /// Called to update the selection lasso after a select/move/resize operation
        /// </summary>
        private void SetSelectionLasso()
        {
            // The group outline is drawn only for multi-selections. A single element gets none.
            if (_surfaceViewModel.SelectedObjects.Count > 1)
            {
                if (_lassoAdorner != null)
                    _lassoAdorner.MoveTo(_dragBounds.TopLeft, _dragBounds.BottomRight);
                else
                {
                    // Get the adorner layer
                    var adornerLayer = AdornerLayer.GetAdornerLayer(_surface);

                    if (adornerLayer != null)
                    {
                        _lassoAdorner = new LassoAdorner(_surface, _dragBounds.TopLeft, false) { BottomRight = _dragBounds.BottomRight };
                        adornerLayer.Add(_lassoAdorner);
                    }
                }
            }
        }

        /// <summary>
        /// Called to remove the selection lasso after a select/move/resize operation is finished
        /// </summary>
        private void RemoveSelectionLasso()
        {
            if (_lassoAdorner == null)
                return;

            // Get the adorner layer
            var adornerLayer = AdornerLayer.GetAdornerLayer(_surface);

            if (adornerLayer == null)
                return;

            adornerLayer.Remove(_lassoAdorner);
            _lassoAdorner = null;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Adds an adorner to the container we are going to drop elements into
        /// </summary>
        /// <param name="element"></param>
        private void SetContainerDropHighlight(UIElement element)
        {
            // The same container is not highlighted twice, so the adorner is not recreated on
            // every mouse move.
            if (_containerAdorner != null && _containerAdorner.AdornedElement == element)
                return;

            // Get the adorner layer
            var adornerLayer = AdornerLayer.GetAdornerLayer(_surface);

            if (adornerLayer != null)
            {
                if (_containerAdorner != null)
                {
                    adornerLayer.Remove(_containerAdorner);
                }

                _containerAdorner = new OutlineAdorner(element, false);
                adornerLayer.Add(_containerAdorner);
            }
        }

        /// <summary>
        /// Removes the adorner when this container is no longer selected
        /// </summary>
        private void RemoveContainerDropHighlight()
        {
            if (_containerAdorner != null)
            {
                // Get the adorner layer
                var adornerLayer = AdornerLayer.GetAdornerLayer(_surface);

                if (adornerLayer != null)
                {
                    adornerLayer.Remove(_containerAdorner);
                }

                // The reference is cleared even when no adorner layer is found, so a stale
                // container is never used as a drop target.
                _containerAdorner = null;
            }
        }

        /// <summary>
        /// Selects/Unselects an element on click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LocationClick(object sender, MouseEventArgs e)
        {
            var shift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            var ctrl = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

            // This lookup passes true where MouseDown passes false, so a click can pick a
            // different object than the one a drag would pick.
            var clickedObject = SurfaceUtilities.GetClickedObject(e.GetPosition(_surface), _surface, true);
            _surfaceViewModel.Select(clickedObject, shift || ctrl);
        }
        #endregion
    }
}
