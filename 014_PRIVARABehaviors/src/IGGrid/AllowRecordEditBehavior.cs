/*
 * Ties cell editing in an Infragistics data presenter to one bound ICommand and reports in
 * IsEditing whether an edit is in progress. Before an edit starts, the command's CanExecute is
 * asked with the edited record's data item, and a false answer cancels the edit. When editing
 * ends, Execute is called with that same data item. With no command bound, editing is unrestricted
 * and nothing is executed, but IsEditing still tracks the edit.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors.IGGrid
{
    public class AllowRecordEditBehavior : Behavior<DataPresenterBase>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(AllowRecordEditBehavior), new PropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty IsEditingProperty =
            DependencyProperty.Register("IsEditing", typeof(bool), typeof(AllowRecordEditBehavior), new PropertyMetadata(false));

        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.EditModeStarting += AssociatedObjectEditModeStarting;
            AssociatedObject.EditModeStarted += AssociatedObjectEditModeStarted;
            AssociatedObject.EditModeEnded += AssociatedObjectEditModeEnded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.EditModeStarting -= AssociatedObjectEditModeStarting;
            AssociatedObject.EditModeStarted -= AssociatedObjectEditModeStarted;
            AssociatedObject.EditModeEnded -= AssociatedObjectEditModeEnded;
        }

        private void AssociatedObjectEditModeStarting(object sender, EditModeStartingEventArgs e)
        {
            if (Command == null)
                return;

            // The argument is the row's data item, not the cell, so the decision covers the whole
            // row: if CanExecute returns false for an item, none of its cells can enter edit mode.
            e.Cancel = !Command.CanExecute(e.Cell.Record.DataItem);
        }

        private void AssociatedObjectEditModeStarted(object sender, EditModeStartedEventArgs e)
        {
            IsEditing = true;
        }

        private void AssociatedObjectEditModeEnded(object sender, EditModeEndedEventArgs e)
        {
            // IsEditing is reset before the null check, so it drops back even when no command is
            // bound. Execute runs for every ended edit, and nothing in the event args is read
            // except the cell.
            IsEditing = false;

            if (Command == null)
                return;

            Command.Execute(e.Cell.Record.DataItem);
        }
    }
}
