/*
 * Selects the grid row that hosts a button when that button is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.IGGrid
{
    public class ButtonSelectRecordBehavior : Behavior<ButtonBase>
    {
        private RecordPresenter _presenter;

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Click += AssociatedObjectClick;
            // The enclosing RecordPresenter is looked up once, at attach time, and reused on every
            // click.
            _presenter = AssociatedObject.GetAncestorByType<RecordPresenter>();
        }

        private void AssociatedObjectClick(object sender, RoutedEventArgs e)
        {
            // If no RecordPresenter ancestor was found, clicks do nothing.
            if (_presenter == null)
                return;

            _presenter.IsSelected = true;
        }
    }
}
