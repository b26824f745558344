/*
 * Intercepts lightbox dialogs from the shared DialogService while the current case has unsaved
 * changes. The opening is cancelled and the user is asked whether to save; on Yes or No the same
 * dialog is shown again, and the case is reloaded once the lightbox stack empties. Subscription
 * happens on attach and again on Loaded, and is dropped on Unloaded and on detach, so an unloaded
 * panel stops intercepting.
 */
namespace PRIVARA.Behaviors
{
    using System;
    using System.ComponentModel;
    using System.Windows.Controls;
    using PRIVARA.Resources.Properties;
    using PRIVARA.ViewModels;
    using PRIVARA.ViewModels.Classes;
    using PRIVARA.ViewModels.Dialog;

    public class CasesDialogBehavior : System.Windows.Interactivity.Behavior<Panel>
    {
        private bool _confirmationIsOpen;
        private bool _reloadCurrentCase;

        protected override void OnAttached()
        {
            base.OnAttached();

            SubscribeDialogService();
            AssociatedObject.Loaded += OnAssociatedObjectLoaded;
            AssociatedObject.Unloaded += OnAssociatedObjectUnloaded;
        }

        protected override void OnDetaching()
        {
            UnsubscribeDialogService();
            AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
            AssociatedObject.Unloaded -= OnAssociatedObjectUnloaded;

            base.OnDetaching();
        }

        private void OnAssociatedObjectLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            SubscribeDialogService();
        }

        private void OnAssociatedObjectUnloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            UnsubscribeDialogService();
        }

        private void SubscribeDialogService()
        {
            // Removing first keeps a single registration when both OnAttached and Loaded
            // subscribe; removing a handler that was never added does nothing.
            UnsubscribeDialogService();
            DialogService.Instance.LightBoxDialogOpening += OnLightBoxDialogOpening;
            DialogService.Instance.LightBoxStackEmpty += OnLightBoxDialogClosed;
        }

        private void UnsubscribeDialogService()
        {
            DialogService.Instance.LightBoxDialogOpening -= OnLightBoxDialogOpening;
            DialogService.Instance.LightBoxStackEmpty -= OnLightBoxDialogClosed;
        }

        private void OnLightBoxDialogOpening(object sender, CancelEventArgs e)
        {
            // Guards re-entry: an opening raised while the prompt is being handled, such as by the
            // Show(dialog) call below, returns here and is not intercepted again.
            if (_confirmationIsOpen)
            {
                return;
            }

            // A clean current case lets the dialog open normally.
            if (CurrentCaseCl.Instance.Dirty == Common.RecordStatus.Clean)
            {
                return;
            }

            // Only an IDialogViewModel sender can be shown again after the prompt; other senders
            // open uncancelled.
            if (sender is not IDialogViewModel dialog)
            {
                return;
            }

            // The original opening is stopped in every branch; Yes and No reopen the same dialog,
            // while Cancel leaves it closed and requests no reload.
            e.Cancel = true;
            _confirmationIsOpen = true;
            PrivaraDialogResults dr = DialogService.Instance.ShowConfirmationDialog(UIResources.CaseSaveConfirmation, UIResources.DialogConfirmationTitle, PrivaraMessageBoxButtons.YesNoCancel, PrivaraMessageBoxModes.Question);

            switch (dr)
            {
                case PrivaraDialogResults.Yes:
                    CurrentCaseCl.Instance.Save();
                    DialogService.Instance.Show(dialog);
                    _reloadCurrentCase = true;
                    break;
                case PrivaraDialogResults.No:
                    DialogService.Instance.Show(dialog);
                    _reloadCurrentCase = true;
                    break;
                case PrivaraDialogResults.Cancel:
                    break;
            }
            _confirmationIsOpen = false;
        }

        private void OnLightBoxDialogClosed(object sender, EventArgs e)
        {
            // Runs on every empty-stack event but reloads only after a Yes or No, and only for a
            // case id above 0; ForceRefresh is set before Load, then the flag is cleared.
            if (_reloadCurrentCase &&
                CurrentCaseCl.Instance.CaseId > 0)
            {
                CurrentCaseCl.Instance.ForceRefresh = true;
                CurrentCaseCl.Instance.Load(Common.CurrentUserClass.Instance.CurrentCaseId);
            }

            _reloadCurrentCase = false;
        }
    }
}
