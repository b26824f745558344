/*
 * Attached to a Button, this runs a bound command on click and sets the button's visibility from
 * that command's CanExecute. Both paths pass DataItem to the command. Unless PreventDataItemCast
 * is set, DataItem must be a DataRowView whose row is not Detached; otherwise a click does nothing
 * and the visibility is left as it was. Visibility is recomputed only when DataItem or Command
 * changes.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors
{
    // Shows the button if the button's Command can execute, otherwise hides it
    public class ButtonVisibilityCommandBehavior : Behavior<Button>
    {
        #region Framework
        public static readonly DependencyProperty DataItemProperty =
            DependencyProperty.Register("DataItem", typeof (object), typeof (ButtonVisibilityCommandBehavior), new PropertyMetadata(OnDataItemChanged));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(ButtonVisibilityCommandBehavior), new PropertyMetadata(OnCommandChanged));
        #endregion

        /// <summary>
        /// This static callback forwards the change to the owning instance, so visibility follows
        /// the newly bound item.
        /// </summary>
        private static void OnDataItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as ButtonVisibilityCommandBehavior;

            if (behavior == null)
                return;

            behavior.UpdateVisibility();
        }

        public object DataItem
        {
            get { return GetValue(DataItemProperty); }
            set { SetValue(DataItemProperty, value); }
        }

        /// <summary>
        /// This is a plain CLR property, so setting it does not rerun UpdateVisibility. When it is
        /// true, DataItem goes to the command as is, with no DataRowView check.
        /// </summary>
        public bool PreventDataItemCast { get; set; }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as ButtonVisibilityCommandBehavior;

            if (behavior == null)
                return;

            behavior.UpdateVisibility();
        }

        public ICommand Command
        {
            get { return (ICommand) GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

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

        private void AssociatedObjectClick(object sender, RoutedEventArgs e)
        {
            if (Command == null)
                return;

            if (!PreventDataItemCast)
            {
                var dataItem = DataItem as DataRowView;

                // A Detached row belongs to no table's row collection, so it is not handed to the
                // command.
                if (dataItem == null || dataItem.Row.RowState == DataRowState.Detached)
                    return;

                Command.Execute(dataItem);
            }

            else
            {
                Command.Execute(DataItem);
            }
        }

        private void UpdateVisibility()
        {
            if (Command == null || AssociatedObject == null)
                return;

            var dataItem = DataItem as DataRowView;

            // For example, if DataItem is null and PreventDataItemCast is false, this returns and
            // the button keeps its current Visibility. If PreventDataItemCast is true, a null
            // DataItem still reaches CanExecute(null).
            if ((dataItem == null || dataItem.Row.RowState == DataRowState.Detached) && !PreventDataItemCast)
                return;

            // Hidden, unlike Collapsed, keeps the button's layout space, so neighbouring controls
            // do not move.
            AssociatedObject.Visibility = (PreventDataItemCast
                ? Command.CanExecute(DataItem)
                : Command.CanExecute(dataItem)) ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
