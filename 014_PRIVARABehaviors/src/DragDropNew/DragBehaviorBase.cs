/*
 * Drives a drag from its source side. Attached to an Infragistics DragSource, it supplies the
 * dragged data, can veto the drag and prepares the floating drag visual. It forwards every drag
 * event to the first DropBehaviorBase attached to the current drop target. The drop behavior found
 * on DragEnter is kept in a field and used by the move, leave, cancel, end and drop handlers,
 * which do nothing until an enter has found one. When that drop behavior enables auto-scroll, its
 * scroll provider is fed each move and its scrolling state is copied back to the drop behavior.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Controls.Primitives;
using Infragistics.DragDrop;
using PRIVARA.Core;
using PRIVARA.Common;
using PRIVARA.Utilities;
using System.Linq;

namespace PRIVARA.Behaviors.DragDropNew
{
    /// <summary>
    /// Base for drag Behaviors.
    /// </summary>
    public abstract class DragBehaviorBase : Behavior<DragSource>
    {
        #region Dependency Property Definitions

        /// <summary>
        /// Identifies the IsDraggableCallback dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDraggableCallbackProperty = DependencyProperty.Register("IsDraggableCallback", typeof(Predicate<object>), typeof(DragBehaviorBase), new PropertyMetadata(null));
        #endregion

        #region Private Fields
        
        /// <summary>
        /// When set, called with the drag data at drag start; a false result cancels the drag.
        /// </summary>
        protected Predicate<object> DraggableCallback;

        /// <summary>
        /// Drop behavior of the target last entered; replaced on each DragEnter, possibly by null.
        /// </summary>
        private DropBehaviorBase _dropBehavior;
        /// <summary>
        /// Scroll provider of the last auto-scrolling target, kept across targets so it can be
        /// cancelled when the target changes.
        /// </summary>
        private IDragScrollProvider _scrollProvider;

        #endregion

        #region Properties

        /// <summary>
        /// Typed as the Predicate&lt;object&gt; that the dependency property holds.
        /// </summary>
        public Predicate<object> IsDraggableCallback
        {
            get { return (Predicate<object>)GetValue(IsDraggableCallbackProperty); }
            set { SetValue(IsDraggableCallbackProperty, value); }
        }
        #endregion
        #region Methods

        #region Event Handlers

        /// <summary>
        /// Every subscription here is mirrored one for one in OnDetaching.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.DragStart += OnAssociatedObjectDragStart;
            AssociatedObject.DragEnter += AssociatedObjectDragEnter;
            AssociatedObject.DragOver += AssociatedObjectDragOver;
            AssociatedObject.DragLeave += OnAssociatedObjectDragLeave;
            AssociatedObject.DragCancel += OnAssociatedObjectDragCancel;
            AssociatedObject.DragEnd += AssociatedObjectDragEnd;
            AssociatedObject.Drop += AssociatedObjectDrop;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.DragStart -= OnAssociatedObjectDragStart;
            AssociatedObject.DragEnter -= AssociatedObjectDragEnter;
            AssociatedObject.DragOver -= AssociatedObjectDragOver;
            AssociatedObject.DragLeave -= OnAssociatedObjectDragLeave;
            AssociatedObject.DragCancel -= OnAssociatedObjectDragCancel;
            AssociatedObject.DragEnd -= AssociatedObjectDragEnd;
            AssociatedObject.Drop -= AssociatedObjectDrop;
        }

        /// <summary>
        /// Shows a wait cursor during setup, and every exit path resets Mouse.OverrideCursor to
        /// null. The operation type starts as None and is left to the drop target's handlers to
        /// change.
        /// </summary>
        protected virtual void OnAssociatedObjectDragStart(object sender, DragDropStartEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            e.OperationType = OperationType.None;
            e.Data = GetDragData();
            if (DraggableCallback != null)
            {
                e.Cancel = !DraggableCallback(e.Data);
            }

            if (e.Cancel)
            {
                Mouse.OverrideCursor = null;
                return;
            }

            //If the rule is in a datalist, see if we have to check for case lock
            var grid = ((DragSource)sender).AssociatedObject;
            //If the grid is null, at least we were not in one of the extended data presenters
            if (grid != null && CaseLock.GetMustDisable(grid) && !CurrentUserClass.Instance.InSingleUser)
            {
                //Ignore because case is being edited somewhere
                Mouse.OverrideCursor = null;
                e.Cancel = true;
                return;
            }            

            // Without the framework's drag popup there is no visual to position, so the window
            // hookup is skipped.
            var popup = Infragistics.DragDrop.DragDropManager.DragPopup as Popup;
            if (popup == null)
            {
                Mouse.OverrideCursor = null;
                return;
            }

            // The drag visual is located inside the popup in DragPopupOpened, after the popup
            // opens. Meanwhile, the window containing the drag source is registered for mouse-move
            // offset correction.
            popup.Opened += DragPopupOpened;
            DragHelper.InitializeDragVisualWindow(e.DragSource);
            Mouse.OverrideCursor = null;
        }

        protected virtual void AssociatedObjectDragEnter(object sender, DragDropCancelEventArgs e)
        {
            // The drop behavior is looked up anew on each enter, so moving from one target to
            // another switches which behavior receives events.
            _dropBehavior = GetDropBehavior(e);
            if (_dropBehavior == null)
            {
                return;
            }

            _dropBehavior.OnEnter(e);

            // Without auto-scroll, the previous scroll provider is kept untouched and Scrolling is
            // not updated.
            if (!_dropBehavior.AutoScroll)
            {
                return;
            }

            // obtain current scrolling state
            _dropBehavior.Scrolling = _scrollProvider != null && _scrollProvider.IsScrolling;

            // get the scroll provider for target control
            var provider = GetScrollProvider(_dropBehavior);
            // The comparison is by reference; when the target supplies a different provider
            // object, the previous one is stopped before it is replaced.
            if (provider != _scrollProvider)
            {
                if (_scrollProvider != null)
                {
                    // cancel any further scrolling (drop target changed)
                    _scrollProvider.Cancel();
                }
                
                _scrollProvider = provider; // set current scroll provider
            }
        }

        protected virtual void AssociatedObjectDragOver(object sender, DragDropMoveEventArgs e)
        {
            if (_dropBehavior == null)
            {
                return;
            }

            // Update decides whether the pointer is near an edge and starts or stops scrolling.
            // The drop behavior's Scrolling flag is refreshed before OnOver so it can hide its
            // indicator while scrolling.
            if (_dropBehavior.AutoScroll && _scrollProvider != null)
            {
                // update current scroll provider
                _scrollProvider.Update(e);

                // obtain current scrolling state
                _dropBehavior.Scrolling = _scrollProvider.IsScrolling;
            }

            _dropBehavior.OnOver(e);
        }

        protected virtual void OnAssociatedObjectDragLeave(object sender, DragDropEventArgs e)
        {
            if (_dropBehavior == null)
            {
                return;
            }

            _dropBehavior.OnLeave(e);
        }

        protected virtual void OnAssociatedObjectDragCancel(object sender, DragDropEventArgs e)
        {
            if (_dropBehavior == null)
            {
                return;
            }

            _dropBehavior.OnCancel(e);
        }

        protected virtual void AssociatedObjectDragEnd(object sender, DragDropEventArgs e)
        {
            // Drag visuals are released on every drag end, even when no drop behavior was found.
            DragHelper.DisposeDragVisuals();

            if (_dropBehavior == null)
            {
                return;
            }

            _dropBehavior.OnDragEnd(e);
        }

        protected virtual void AssociatedObjectDrop(object sender, DropEventArgs e)
        {
            if (_dropBehavior == null)
            {
                return;
            }

            // cancel any scrolling
            if (_scrollProvider != null && _scrollProvider.IsScrolling)
            {
                _scrollProvider.Cancel();
            }

            // Any exception thrown by the drop behavior is caught here and not passed on.
            try
            {
                _dropBehavior.OnDrop(e);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Runs once per drag start because it removes itself first. It then finds the first
        /// ContentPresenter in the popup and hands the element named TemplateGrid in its content
        /// template to DragHelper for positioning.
        /// </summary>
        protected void DragPopupOpened(object sender, EventArgs e)
        {
            var popup = sender as Popup;
            if (popup == null)
            {
                return;
            }

            popup.Opened -= DragPopupOpened;

            var contentPresenter = PHDWinWPFHelper.FindVisualChild<ContentPresenter>(popup.Child);
            if (contentPresenter == null)
            {
                return;
            }

            DragHelper.InitializeDragVisual(contentPresenter.ContentTemplate.FindName("TemplateGrid", contentPresenter) as FrameworkElement);
        }
        #endregion

        /// <summary>
        /// Derived behaviors return the object carried by the drag; the base supplies null.
        /// </summary>
        protected virtual object GetDragData()
        {
            return null;
        }

        /// <summary>
        /// Reads the behaviors attached to the object DragDropManager.GetDropTarget returns for
        /// e.DropTarget and picks the first DropBehaviorBase; null when there are none or none
        /// match.
        /// </summary>
        private DropBehaviorBase GetDropBehavior(DragDropCancelEventArgs e)
        {
            var behaviorCollection = Interaction.GetBehaviors(Infragistics.DragDrop.DragDropManager.GetDropTarget(e.DropTarget));

            return behaviorCollection != null && behaviorCollection.Count > 0
                ? behaviorCollection.FirstOrDefault(behavior => behavior is DropBehaviorBase) as DropBehaviorBase
                : null;
        }

        private IDragScrollProvider GetScrollProvider(DropBehaviorBase dropBehavior)
        {
            return dropBehavior.GetScrollProvider();
        }
        #endregion
    }
}
