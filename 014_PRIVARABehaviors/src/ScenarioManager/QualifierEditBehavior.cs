namespace PRIVARA.Behaviors.ScenarioManager
{
    using Infragistics.Windows.DataPresenter;
    using System.Windows;
    using System.Windows.Interactivity;
    using PRIVARA.ViewModels.ScenarioManager;

    /// <summary>
    /// A behavior for handing edit qualifier's default one, to make it read only.
    /// </summary>
    public class QualifierEditBehavior : Behavior<XamDataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            // Unhooked in OnDetaching so the grid does not keep this behavior alive after it is
            // detached.
            AssociatedObject.EditModeStarting += AssociatedObject_EditModeStarting;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.EditModeStarting -= AssociatedObject_EditModeStarting;
        }

        private void AssociatedObject_EditModeStarting(object? sender, Infragistics.Windows.DataPresenter.Events.EditModeStartingEventArgs e)
        {
            // Rows whose item is not a qualifier can still be edited as usual.
            if (!(e.Cell.Record.DataItem is QualifierViewModel q))
            {
                return;
            }

            // Don't let default qualifier fields get changed.
            e.Cancel = q.IsDefault;
        }
    }
}
