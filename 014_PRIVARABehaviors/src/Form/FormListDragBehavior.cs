/*
 * Makes a XamDataGrid a drag source for its active record. On a record activation, if the grid has
 * no drag source yet, one is created with the grid's DataContext as DataObject. DragStart puts the
 * grid's ActiveDataItem and the three templates from this behavior's dependency properties into
 * the event, and hooks the shared drag popup. On drop, unless the drop is not allowed, an event is
 * fired carrying the dropped data as a ViewFormsCl.
 */
using Infragistics.DragDrop;
using Infragistics.Windows.DataPresenter.Events;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace PRIVARA.Behaviors.Form
{
    public class FormListDragBehavior : BehaviorBase<Infragistics.Windows.DataPresenter.XamDataGrid>
    {
        /// <summary>
        /// Templates bound in XAML and copied onto every drag at DragStart.
        /// </summary>
        public static readonly DependencyProperty DragTemplateProperty =
            DependencyProperty.Register("DragTemplate", typeof (DataTemplate), typeof (FormListDragBehavior), new PropertyMetadata(default(DataTemplate)));

        public static readonly DependencyProperty MoveCursorTemplateProperty =
            DependencyProperty.Register("MoveCursorTemplate", typeof (DataTemplate), typeof (FormListDragBehavior), new PropertyMetadata(default(DataTemplate)));

        public static readonly DependencyProperty DropNotAllowedCursorTemplateProperty =
            DependencyProperty.Register("DropNotAllowedCursorTemplate", typeof (DataTemplate), typeof (FormListDragBehavior), new PropertyMetadata(default(DataTemplate)));


        #region Base Class Overrides

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.RecordActivated += AssociatedObjectRecordActivated;
        }


        #endregion

        public DataTemplate DragTemplate
        {
            get { return (DataTemplate) GetValue(DragTemplateProperty) ; }
            set{ SetValue(DragTemplateProperty, value);}
        }

        public DataTemplate MoveCursorTemplate
        {
            get { return (DataTemplate) GetValue(MoveCursorTemplateProperty); }
            set { SetValue(MoveCursorTemplateProperty, value); }
        }

        public DataTemplate DropNotAllowedCursorTemplate
        {
            get { return (DataTemplate) GetValue(DropNotAllowedCursorTemplateProperty); }
            set { SetValue(DropNotAllowedCursorTemplateProperty, value); }
        }

        #region Event Handlers

        private void AssociatedObjectRecordActivated(object sender, RecordActivatedEventArgs e)
        {
            var dataGrid = sender as Infragistics.Windows.DataPresenter.XamDataGrid;
            if (dataGrid == null)
            {
                return;
            }

            // The drag source is created once per grid; later activations find it and return.
            var dragSource = DragDropManager.GetDragSource(dataGrid);
            if (dragSource != null)
            {
                return;
            }

            dragSource = new DragSource {DataObject = dataGrid.DataContext, IsDraggable = true};
            dragSource.DragStart += DragSourceDragStart;
            dragSource.Drop += DragSourceDrop;
            DragDropManager.SetDragSource(dataGrid, dragSource);
        }

        private void DragSourceDrop(object sender, DropEventArgs e)
        {
            if (e.OperationType == OperationType.DropNotAllowed)
            {
                return;
            }
            // Data that is not a ViewFormsCl is passed on as null.
            var fcl = e.Data as ViewModels.ViewFormsCl;

            var args = new EventManager.PhdEventArgs<string>
                       ("Add Form To View", fcl);

            ViewModels.ViewFormsViewModel.Instance.EventMgr.Fire("Form_AddingToView", this, args);
        }

        private void DragSourceDragStart(object sender, DragDropStartEventArgs e)
        {
            e.Data = this.AssociatedObject.ActiveDataItem;
            e.DragTemplate = this.DragTemplate;
            e.MoveCursorTemplate = this.MoveCursorTemplate;
            e.DropNotAllowedCursorTemplate = this.DropNotAllowedCursorTemplate;
            var popup = DragDropManager.DragPopup as Popup;
            // The handler removes itself on the first popup open, so each drag adds only one.
            popup.Opened += PopupOpened;
        }

        private void PopupOpened(object sender, EventArgs e)
        {
            // Frm330: get the dragging hints
            var popup = sender as Popup;
            popup.Opened -= PopupOpened;
            var contentPresenter = ViewModels.Classes.Utils.FindVisualChild<ContentPresenter>(popup.Child);
            var grid = DragTemplate.FindName("gridInDragTemplate", contentPresenter) as FrameworkElement;
            var width = grid.ActualWidth;
            var height = grid.ActualHeight;
            // Offsets the template's grid by its own size, e.g. a 120 by 30 grid gets left margin
            // 120 and top margin 30.
            grid.Margin = new Thickness(width, height, 0, 0);
        }

        #endregion
    }
}
