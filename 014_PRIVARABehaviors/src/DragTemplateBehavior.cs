/*
 * During an Infragistics drag from the attached DragSource, this supplies DragTemplate as the drag
 * visual. It also puts a TreenodeViewModel taken from the source's DataContext into the drag data.
 * Once the drag popup opens, it offsets a grid named in the template. DragStart subscribes a
 * one-shot Opened handler on the shared drag popup, and DragEnd clears the template.
 */
using System;
using System.Windows;
using Infragistics.DragDrop;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels;

namespace PRIVARA.Behaviors
{
    public class DragTemplateBehavior : BehaviorBase<DragSource>
    {
        #region Attached behavior properties
        public static readonly DependencyProperty DragTemplateProperty =
            DependencyProperty.Register("DragTemplate", typeof(DataTemplate), typeof(DragTemplateBehavior), new PropertyMetadata(null));
        #endregion

        public DataTemplate DragTemplate
        {
            get { return (DataTemplate)GetValue(DragTemplateProperty); }
            set { SetValue(DragTemplateProperty, value); }
        }
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DragStart += AssociatedObjectDragStart;
            AssociatedObject.DragEnd += AssociatedObjectDragEnd;
        }

        private void AssociatedObjectDragEnd(object sender, DragDropEventArgs e)
        {
            e.DragTemplate = null;
        }

        private void AssociatedObjectDragStart(object sender, DragDropStartEventArgs e)
        {
            e.DragTemplate = DragTemplate;

            // Find the drag template's object after it's been opened so that we can modify where the dragged object is placed
            var item = DragDropManager.DragPopup as Popup;

            // A handler is added at each drag start. DragPopupOpened unsubscribes itself on its
            // first run, so each opening is handled once.
            item.Opened += DragPopupOpened;

            // If the DataContext is not a TreenodeViewModel, e.Data keeps the value the event
            // already carried.
            var senderTreenodeViewModel = (e.DragSource as FrameworkElement).DataContext as TreenodeViewModel;
            if (senderTreenodeViewModel!=null)
                e.Data = senderTreenodeViewModel;
        }

        private void DragPopupOpened(object sender, EventArgs e)
        {
            var popup = sender as Popup;
            popup.Opened -= DragPopupOpened;

            // FindName on a DataTemplate needs the element the template was applied to, so the
            // lookup goes through the ContentPresenter hosting the popup content.
            var contentPresenter = Utils.FindVisualChild<ContentPresenter>(popup.Child);

            var grid = DragTemplate.FindName("gridInDragTemplate", contentPresenter) as FrameworkElement;

            // Sets the configuration control further to the bottom right by [width][height] in pixels
            var width = grid.ActualWidth;
            var height = grid.ActualHeight;
            // For example, a grid measured at 120 by 40 gets Margin(120, 40, 0, 0).
            grid.Margin = new Thickness(width, height, 0, 0);
        }
    }
}
