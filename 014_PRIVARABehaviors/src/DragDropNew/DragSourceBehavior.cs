/*
 * Assigns a DragSource, typically declared as a XAML resource, to the element the behavior is
 * attached to, so the Infragistics drag-drop manager treats that element as draggable. The
 * assignment waits for the element's Initialized event, and nothing is assigned while the
 * DragSource property is null.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using Infragistics.DragDrop;

namespace PRIVARA.Behaviors.DragDropNew
{
    /// <summary>
    /// Sets a <see cref="DragSource"/> to the associated object.
    /// </summary>
    /// <typeparam name="T">Any <see cref="FrameworkElement"/> type.</typeparam>
    /// <example>
    /// <i:Interaction.Behaviors>
    ///     <dd:DragSourceBehavior DragSource="{StaticResource MemoRecordGridDragSource}"/>
    /// </i:Interaction.Behaviors>
    /// </example>
    public class DragSourceBehavior<T> : Behavior<T> where T : FrameworkElement
    {
        private const string DragSourcePropertyName = "DragSource";

        public static readonly DependencyProperty DragSourceProperty = DependencyProperty.Register(DragSourcePropertyName, typeof(DragSource), typeof(DragSourceBehavior<T>), new PropertyMetadata(null));

        public DragSource DragSource
        {
            get { return (DragSource)GetValue(DragSourceProperty); }
            set { SetValue(DragSourceProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Initialized += OnAssociatedObjectInitialized;
        }

        private void OnAssociatedObjectInitialized(object sender, EventArgs e)
        {
            // The DragSource value is read when Initialized fires, not when the behavior attaches.
            if (DragSource != null)
            {
                DragDropManager.SetDragSource(AssociatedObject, DragSource);
            }
        }
    }
}
