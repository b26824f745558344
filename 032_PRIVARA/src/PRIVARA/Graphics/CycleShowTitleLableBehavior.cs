/*
 * Flips the TitleLabelFlag of a grid row's GraphTitleLinesCl item each time the hyperlink it is
 * attached to is clicked. The Click handler is hooked on attach and unhooked on detach.
 */
using System.Windows;
using System.Windows.Documents;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Editors.Events;
using System.Windows.Interactivity;

namespace PRIVARA.Graphics
{
    public class CycleShowTitleLableBehavior : Behavior<Hyperlink>
    {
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
            // The hyperlink's DataContext must be the grid's DataRecord. A click on any other
            // context, or on a record whose item is not GraphTitleLinesCl, does nothing.
            var record = AssociatedObject.DataContext as DataRecord;
            if (record == null) return;

            var data = record.DataItem as GraphTitleLinesCl;
            if (data == null) return;

            data.TitleLabelFlag = !data.TitleLabelFlag;
        }
    }
}
