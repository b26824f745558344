using System;
using System.Windows;
using System.Windows.Input;
using System.Drawing;
using System.Linq;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.DragDropNew
{
    /// <summary>
    /// Provides some helper methods for drag operations.
    /// </summary>
    public static class DragHelper
    {
        #region Private Fields
        /// <summary>
        /// Static, so only one drag visual and window are tracked at a time.
        /// </summary>
        private static FrameworkElement _dragVisual;
        private static System.Windows.Window _dragVisualWindow;
        #endregion

        #region Public Methods

        /// <summary>
        /// Stores the given element as drag visual element.
        /// </summary>
        /// <param name="dragVisual"></param>
        public static void InitializeDragVisual(FrameworkElement dragVisual)
        {
            _dragVisual = dragVisual;

            // correct initial offset for rendering
            CorrectDragVisualOffsetOnScreen(false);
        }

        /// <summary>
        /// Determines the window of the given childItem and stores it for drag visual offset correction.
        /// </summary>
        /// <param name="childItem"></param>
        public static void InitializeDragVisualWindow(DependencyObject childItem = null)
        {
            if (childItem != null)
            {
                // Uses the window containing the drag source, falling back to the application's
                // main window.
                _dragVisualWindow = childItem.GetAncestorByType<System.Windows.Window>();
            }
            else if (System.Windows.Application.Current != null)
            {
                _dragVisualWindow = System.Windows.Application.Current.MainWindow;
            }
            else
            {
                _dragVisualWindow = null;
            }

            if (_dragVisualWindow != null)
            {
                // Drop-end must unsubscribe via DisposeDragVisuals, or the static handler keeps
                // running.
                _dragVisualWindow.PreviewMouseMove += OnDragVisualWindowPreviewMouseMove;
            }
        }

        /// <summary>
        /// Disposes stored references for correct offset of the drag visuals.
        /// </summary>
        public static void DisposeDragVisuals()
        {
            _dragVisual = null;

            if (_dragVisualWindow != null)
            {
                _dragVisualWindow.PreviewMouseMove -= OnDragVisualWindowPreviewMouseMove;
                _dragVisualWindow = null;
            }
        }

        /// <summary>
        /// Corrects the position of the <see cref="_dragVisual"/> depending on the current mouse position on the screen.
        /// This correction is needed, because the drag visual will always be arranged inside the window and may be cropped at its right or bottom edge.
        /// </summary>
        public static void CorrectDragVisualOffsetOnScreen(bool correctOffsetBasedOnGlobalMousePoint)
        {
            // Called on every mouse move; does nothing between drags once the visual is cleared.
            if (_dragVisual == null)
            {
                return;
            }

            // initialize offset with rendered drag visual size
            double newLeftOffset = _dragVisual.ActualWidth;
            double newTopOffset = _dragVisual.ActualHeight;

            if (correctOffsetBasedOnGlobalMousePoint)
            {
                // obtain current global mouse position
                var globalMousePosition = MouseUtilities.GetMousePosition();

                // get screen bounds for the current screen, the mouse pointer is pointing at
                var currentScreenBounds = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)globalMousePosition.X, (int)globalMousePosition.Y)).Bounds;

                // check for horizontal correct
                if (globalMousePosition.X < (currentScreenBounds.Left + newLeftOffset))
                {
                    // Reduces the left offset by how far the pointer is inside the left screen
                    // band; e.g. width 100, left 0, pointer X 30 gives 30.
                    newLeftOffset -= currentScreenBounds.Left + newLeftOffset - globalMousePosition.X;
                }
                else if (globalMousePosition.X > currentScreenBounds.Right - newLeftOffset)
                {
                    // Near the right edge, e.g. width 100, right 1920, pointer 1850 gives 100 - 30
                    // = 70.
                    newLeftOffset -= globalMousePosition.X - (currentScreenBounds.Right - newLeftOffset);
                }

                // check for vertical correct
                if (globalMousePosition.Y < (currentScreenBounds.Top + newTopOffset))
                {
                    newTopOffset -= currentScreenBounds.Top + newTopOffset - globalMousePosition.Y;
                }
                else if (globalMousePosition.Y > (currentScreenBounds.Bottom - newTopOffset))
                {
                    newTopOffset -= globalMousePosition.Y - (currentScreenBounds.Bottom - newTopOffset);
                }
            }

            // set corrected drag visual offset
            _dragVisual.Margin = new Thickness(Math.Max(0, newLeftOffset), Math.Max(0, newTopOffset), 0, 0);
        }
        #endregion

        #region Event Handling
        
        private static void OnDragVisualWindowPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Ignores moves without the left button pressed, so only an active drag repositions
            // the visual.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            // correct drag visual
            CorrectDragVisualOffsetOnScreen(true);
        }
        #endregion
    }
}
