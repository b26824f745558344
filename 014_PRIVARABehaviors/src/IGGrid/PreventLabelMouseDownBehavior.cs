/*
 * Swallows mouse presses on a grid field label by marking both the tunneling PreviewMouseDown and
 * the bubbling MouseDown as handled. As a result, handlers later on the event route that skip
 * handled events never act on the press.
 */
using Infragistics.Windows.DataPresenter;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors.IGGrid
{
    public class PreventLabelMouseDownBehavior : Behavior<LabelPresenter>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseDown += AssociatedObjectMouseDown;
            AssociatedObject.PreviewMouseDown += AssociatedObjectPreviewMouseDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseDown -= AssociatedObjectMouseDown;
            AssociatedObject.PreviewMouseDown -= AssociatedObjectPreviewMouseDown;
        }

        private void AssociatedObjectMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void AssociatedObjectPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
