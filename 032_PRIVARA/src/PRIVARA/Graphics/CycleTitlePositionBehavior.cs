/*
 * Swaps a product's title between the left and right side of the graph when the attached hyperlink
 * is clicked. The row's SelectedGraphProduct is passed to SelectProductViewModel, first for
 * validation and then for reordering with the opposite position. The Click handler is hooked on
 * attach and unhooked on detach.
 */
using System.Windows;
using System.Windows.Documents;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Editors.Events;
using System.Windows.Interactivity;
using PRIVARA.Common;

namespace PRIVARA.Graphics
{
    public class CycleTitlePositionBehavior : Behavior<Hyperlink>
    {
        #region Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Click += AssociatedObjectClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Click -= AssociatedObjectClick;
        }

        private void AssociatedObjectClick(object sender, RoutedEventArgs routedEventArgs)
        {
            var record = AssociatedObject.DataContext as DataRecord;
            if (record == null) return;

            var data = record.DataItem as SelectedGraphProduct;
            if (data == null) return;

            // Any position other than Left maps to Left, so only Left goes to Right. The product's
            // own TitlePosition is not set here; the new value goes only to ReorderProduct.
            var newTitlePosition = data.TitlePosition == TitlePositionEnum.Left
                ? TitlePositionEnum.Right
                : TitlePositionEnum.Left;

            // Validation runs before the reorder, against the product's current position.
            SelectProductViewModel.Instance.ValidateProductPosition(data);
            SelectProductViewModel.Instance.ReorderProduct(data, newTitlePosition, null);
        }


        #endregion

    }
}
