/*
 * Registers a DropTarget, typically declared as a XAML resource, on the element the behavior is
 * attached to, so that element accepts drops through the Infragistics drag-drop manager.
 * Registration happens when the element raises Initialized, using whatever DropTarget value is set
 * by then; a null value registers nothing.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using Infragistics.DragDrop;

namespace PRIVARA.Behaviors.DragDropNew
{
    /// <summary>
    /// Sets the <see cref="DropTarget"/> as drag and drop target.
    /// </summary>
    /// <typeparam name="T">A <see cref="FrameworkElement"/>-based object.</typeparam>
    public class DropTargetBehavior<T> : Behavior<T> where T : FrameworkElement
    {
        private const string DropTargetPropertyName = "DropTarget";

        public static readonly DependencyProperty DropTargetProperty = DependencyProperty.Register(DropTargetPropertyName, typeof(DropTarget), typeof(DropTargetBehavior<T>), new PropertyMetadata(null));

        public DropTarget DropTarget
        {
            get { return (DropTarget)GetValue(DropTargetProperty); }
            set { SetValue(DropTargetProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Initialized += OnAssociatedObjectInitialized;
        }

        private void OnAssociatedObjectInitialized(object sender, EventArgs eventArgs)
        {
            if (DropTarget != null)
            {
                DragDropManager.SetDropTarget(AssociatedObject, DropTarget);
            }
        }
    }
}
