namespace PRIVARA.Behaviors
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using PRIVARA.EventManager;
    using PRIVARA.ViewModels;
    using PRIVARA.ViewModels.Classes;

    /// <summary>
    /// Pushes a selection change to its binding source only after the user confirms, and restores
    /// the previous item when the user declines.
    /// </summary>
    public class ComboBoxConfirmBehavior : System.Windows.Interactivity.Behavior<Selector>
    {
        /// <summary>
        /// The default "Confirm?" is treated as "no message", so the selection is written back
        /// without asking.
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register(nameof(Message), typeof(string), typeof(ComboBoxConfirmBehavior), new PropertyMetadata("Confirm?"));

        public static readonly DependencyProperty DialogTitleProperty =
            DependencyProperty.Register(nameof(DialogTitle), typeof(string), typeof(ComboBoxConfirmBehavior), new PropertyMetadata("Question"));

        /// <summary>
        /// A value of 0 or less means it is unset. If the item is also null, the change is ignored
        /// entirely.
        /// </summary>
        public static readonly DependencyProperty SelectedVMValueProperty =
            DependencyProperty.Register(nameof(SelectedVMValue), typeof(int), typeof(ComboBoxConfirmBehavior), new PropertyMetadata(0));

        public static readonly DependencyProperty SelectedVMItemProperty =
            DependencyProperty.Register(nameof(SelectedVMItem), typeof(object), typeof(ComboBoxConfirmBehavior), new PropertyMetadata(null));

        private bool _isFromRevert;
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanged;
        private localEventCl _lclEvent;
        private int _selectedCaseId;

        protected override void OnAttached()
        {
            base.OnAttached();

            _onCaseChanged = OnCaseChanged;

            // Taken at attach time and updated by the Case_Changed event. While this differs from
            // the current case, nothing is confirmed.
            _selectedCaseId = CurrentCaseCl.Instance.CaseId;

            // Handlers from an earlier attach are removed before a new event object is created, so
            // OnCaseChanged never gets registered twice.
            _lclEvent?.removeEventHandlers();
            _lclEvent = new localEventCl();
            _lclEvent.addEventItem("Case_Changed", _onCaseChanged);

            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        private bool OnCaseChanged(object sender, PhdEventArgs<string> ea)
        {
            // The event data is unboxed to int, so the payload must be a boxed int at runtime or
            // the cast throws.
            _selectedCaseId = (int)ea.Data;
            return true;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            _lclEvent?.removeEventHandlers();
            _lclEvent?.Dispose();

            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        }

        public string Message
        {
            get => GetValue(MessageProperty).ToString();
            set => SetValue(MessageProperty, value);
        }


        public string DialogTitle
        {
            get => GetValue(DialogTitleProperty).ToString();
            set => SetValue(DialogTitleProperty, value);
        }

        public int SelectedVMValue
        {
            get => (int)GetValue(SelectedVMValueProperty);
            set => SetValue(SelectedVMValueProperty, value);
        }

        public object SelectedVMItem
        {
            get => GetValue(SelectedVMItemProperty);
            set => SetValue(SelectedVMItemProperty, value);
        }

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If the selected case is not the current one, do not confirm.
            // This case is triggered when you switch cases and delivery data becomes null.
            if (_selectedCaseId != CurrentCaseCl.Instance.CaseId)
            {
                return;
            }

            // Check if the combobox should confirm the change.
            if (e.AddedItems == null ||
                e.AddedItems.Count == 0 ||
                AssociatedObject.SelectedValue == null ||
                _isFromRevert ||
                (SelectedVMValue <= 0 && SelectedVMItem == null))
            {
                return;
            }

            // if the current value is the same then do not ask confirmation
            // this is fixes the issue on filter data where the item would be confirmed after the dropdown is opened and closed
            // Compare by value for SelectedVMValue
            if (int.TryParse(AssociatedObject.SelectedValue.ToString(), out int selectedValue))
            {
                if (SelectedVMValue > 0 && selectedValue == SelectedVMValue)
                {
                    return;
                }
            }

            // Compare by object for SelectedVMItem
            if (SelectedVMItem != null && AssociatedObject.SelectedItem == SelectedVMItem)
            {
                return;
            }

            // Since the change should be confirmed, the user is prompted to respond.
            Confirm(e);
        }

        /// <summary>
        /// Writing back only happens here, through UpdateSource. This assumes the bindings do not
        /// push on their own.
        /// </summary>
        private void Confirm(SelectionChangedEventArgs e)
        {
            // Check if the user should see a confirmation dialog.
            if (string.IsNullOrEmpty(Message) || Message == "Confirm?")
            {
                // Write back to the bound object without confirmation.
                AssociatedObject.GetBindingExpression(Selector.SelectedValueProperty)?.UpdateSource();
                AssociatedObject.GetBindingExpression(Selector.SelectedItemProperty)?.UpdateSource();
            }
            else if (DialogService.Instance.ShowConfirmationDialog(Message, DialogTitle, PrivaraMessageBoxButtons.YesNo, PrivaraMessageBoxModes.Question) == PrivaraDialogResults.Yes)
            {
                // Write back to the bound object with confirmation.
                AssociatedObject.GetBindingExpression(Selector.SelectedValueProperty)?.UpdateSource();
                AssociatedObject.GetBindingExpression(Selector.SelectedItemProperty)?.UpdateSource();
            }
            else
            {
                // Pretend to revert the change. First prevent the selection change
                // from triggering another confirmation when reverting the selection.
                _isFromRevert = true;

                // Revert the SelectedItem if possible because the SelectedValue may not
                // be specified for the related ComboBoxItem or DataGridItem.
                AssociatedObject.SelectedItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;

                // Prevent the selection change from triggering another confirmation when reverting the selection.
                _isFromRevert = false;
            }
        }
    }
}
