/*
 * Coordinates editing of one link-date column in a XamDataGrid, identified by a field layout key
 * and a field name. When StartEditMode runs on that column, focus moves to a ToggleButton inside
 * the cell. When editing of that cell is ending, the subclass decides through Cancel whether the
 * cell stays in edit mode. On the first such cancellation, the behavior subscribes to the
 * CorpLinkDateCl returned by GetLinkDate; once its IsOpen turns false, it gives keyboard focus
 * back to the cell and unsubscribes. _cancelledCell carries the cell from the ending event to that
 * later property change.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.Windows.Interactivity;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;

namespace PRIVARA.Behaviors.IGGrid
{
    /// <summary>
    /// Removes recursive calls when selecting/editing LinkDateCl cells
    /// - Forces cell selection to remain if the linkDate popup was being displayed, or not called
    /// </summary>
    public abstract class GridLinkDateEditingBehavior<T> : Behavior<XamDataGrid>
        where T : class
    {
        public static readonly DependencyProperty LinkDateFieldLayoutKeyProperty =
            DependencyProperty.Register("LinkDateFieldLayoutKey", typeof(string), typeof(GridLinkDateEditingBehavior<T>),
                new PropertyMetadata(null));

        public static readonly DependencyProperty LinkDateFieldNameProperty =
            DependencyProperty.Register("LinkDateFieldName", typeof(string), typeof(GridLinkDateEditingBehavior<T>),
                new PropertyMetadata(null));
        /// <summary>
        /// Cell whose end of editing was cancelled and is waiting for IsOpen to turn false; it also
        /// stops a second subscription while repeated ending events for the same cell are
        /// cancelled.
        /// </summary>
        private Cell _cancelledCell;
        public string LinkDateFieldLayoutKey
        {
            get { return (string)GetValue(LinkDateFieldLayoutKeyProperty); }
            set { SetValue(LinkDateFieldLayoutKeyProperty, value); }
        }

        public string LinkDateFieldName
        {
            get { return (string)GetValue(LinkDateFieldNameProperty); }
            set { SetValue(LinkDateFieldNameProperty, value); }
        }
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.ExecutingCommand += AssociatedObjectExecutingCommand;
            AssociatedObject.EditModeEnding += AssociatedObjectEditModeEnding;
        }

        /// <summary>
        /// Return true if the linkDate popup is displayed
        ///  - Cancels cell edit event
        /// </summary>
        protected abstract bool Cancel(T viewModel);

        /// <summary>
        /// Return the CorpLinkDateCl
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        protected abstract CorpLinkDateCl GetLinkDate(T viewModel);

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.ExecutingCommand -= AssociatedObjectExecutingCommand;
            AssociatedObject.EditModeEnding -= AssociatedObjectEditModeEnding;
        }

        private void AssociatedObjectExecutingCommand(object sender, ExecutingCommandEventArgs e)
        {
            if (e.Command != DataPresenterCommands.StartEditMode)
                return;

            var cell = AssociatedObject.ActiveCell;
            // Layout keys are compared as strings, so LinkDateFieldLayoutKey must match the key's
            // ToString(); if either property is left null, no cell matches.
            if (cell == null || cell.Record.FieldLayout.Key.ToString() != LinkDateFieldLayoutKey ||
                cell.Field.Name != LinkDateFieldName)
                return;

            // FromCell returns null when the cell has no presenter, for example when it is
            // virtualized out of view.
            var cellPresenter = CellValuePresenter.FromCell(cell);
            if (cellPresenter == null)
                return;
            var child = cellPresenter.FindVisualChild<System.Windows.Controls.Primitives.ToggleButton>();
            if (child != null)
            {
                // Moves keyboard focus to the ToggleButton found by FindVisualChild as edit mode
                // starts; the command itself still runs.
                child.Focus();
            }
        }

        private void AssociatedObjectEditModeEnding(object sender, EditModeEndingEventArgs e)
        {
            var cell = e.Cell;
            if (cell.Record.FieldLayout.Key.ToString() != LinkDateFieldLayoutKey || cell.Field.Name != LinkDateFieldName)
                return;

            var viewModel = e.Cell.Record.DataItem as T;
            if (viewModel == null)
                return;

            // Cancel's result goes straight into e.Cancel, so true keeps the cell in edit mode,
            // while false lets editing end normally and skips the subscription.
            e.Cancel = Cancel(viewModel);

            // Repeated cancelled endings for the same cell do not subscribe again, so the handler
            // is attached once per cancelled cell.
            if (!e.Cancel || _cancelledCell == e.Cell)
                return;

            //! Get LinkDate
            var linkDate = GetLinkDate(viewModel);
            if (linkDate == null)
                return;

            linkDate.PropertyChanged += LinkDatePropertyChanged;
            _cancelledCell = e.Cell;
        }

        private void LinkDatePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var linkDate = sender as CorpLinkDateCl;
            if (linkDate == null || e.PropertyName != "IsOpen")
                return;

            // Only the change to closed matters; opening is ignored and the subscription is kept.
            if (linkDate.IsOpen)
                return;

            linkDate.PropertyChanged -= LinkDatePropertyChanged;
            // Focus goes back to the presenter of the cancelled cell, and the field is then
            // cleared so the next cancellation can subscribe again.
            Keyboard.Focus(CellValuePresenter.FromCell(_cancelledCell));
            _cancelledCell = null;
        }
    }
}
