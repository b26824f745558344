/*
 * Keeps XamDataGrid records in their sorted position. A record is asked to refresh its sort
 * position after a cell edit on it ends, and also when the record is first initialized once the
 * grid has loaded. Subclasses can block the refresh for a given record by overriding AllowRefresh.
 */
using System.Windows;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors.IGGrid
{
    public class AutoSortBehavior : Behavior<XamDataGrid>
    {
        #region Behavior Events

        protected override void OnAttached()
        {
            base.OnAttached();

            // InitializeRecord is only hooked in the Loaded handler, so records initialized before
            // the grid loads are not re-sorted one by one.
            AssociatedObject.Loaded += AssociatedObjectLoaded;
            AssociatedObject.EditModeEnded += AssociatedObjectEditModeEnded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Loaded -= AssociatedObjectLoaded;
            AssociatedObject.InitializeRecord -= AssociatedObjectInitializeRecord;
            AssociatedObject.EditModeEnded -= AssociatedObjectEditModeEnded;
        }

        private void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.InitializeRecord += AssociatedObjectInitializeRecord;
        }

        private void AssociatedObjectInitializeRecord(object sender, InitializeRecordEventArgs e)
        {
            // Re-initialization passes are skipped, so only a record's first initialization
            // triggers a resort.
            if (e.ReInitialize || !AllowRefresh(e.Record))
                return;

            e.Record.RefreshSortPosition();
        }

        private void AssociatedObjectEditModeEnded(object sender, EditModeEndedEventArgs e)
        {
            if(!AllowRefresh(e.Cell.Record))
                return;

            e.Cell.Record.RefreshSortPosition();
        }

        /// <summary>
        /// The default allows every record; override it to leave some records where they are.
        /// </summary>
        protected virtual bool AllowRefresh(Record record)
        {
            return true;
        }

        #endregion // Behavior Events
    }
}
