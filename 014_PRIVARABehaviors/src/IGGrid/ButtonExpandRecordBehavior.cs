/*
 * Expands the grid record bound to a button when the button is clicked. The button's DataContext
 * is read as a DataRecord and its IsExpanded is set to true.
 */
using Infragistics.Windows.DataPresenter;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors.IGGrid
{
    public class ButtonExpandRecordBehavior : Behavior<ButtonBase>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject == null)
                return;

            AssociatedObject.Click += AssociatedObjectOnClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Click -= AssociatedObjectOnClick;
        }

        #region EventHandlers

        private void AssociatedObjectOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Both casts are explicit, so the sender must be a Button and its DataContext must be
            // a DataRecord or null.
            var record = (DataRecord)((Button)sender).DataContext;

            // A null DataContext leaves the click with no effect.
            if (record == null)
                return;

            record.IsExpanded = true;
        }

        #endregion // EventHandlers
    }
}
