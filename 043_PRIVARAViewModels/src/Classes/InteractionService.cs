using System;
using System.Collections.Generic;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.ViewModels.Classes
{
    /// <summary>
    /// Runs view-model interactions (confirmations, notifications) by key. A view registers the
    /// behavior that shows the interactions of a key and removes it when it unloads; a key with no
    /// behavior shows a confirmation through DialogService and waits for the answer. One
    /// interaction runs per key at a time.
    /// </summary>
    public class InteractionService
    {
        private static readonly Dictionary<string, IInteractionBehavior> Behaviors = new Dictionary<string, IInteractionBehavior>();

        public static InteractionService Instance { get; } = new InteractionService();

        public static void AddBehavior(string key, IInteractionBehavior behavior)
        {
            Behaviors[key] = behavior;
        }

        public static void RemoveBehavior(string key)
        {
            if (key != null) Behaviors.Remove(key);
        }

        public void BeginInteraction(string key, IInteractionViewModel viewModel)
        {
            if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
            if (key != null && Behaviors.TryGetValue(key, out var behavior))
            {
                if (!behavior.IsInteracting) behavior.BeginInteraction(viewModel);
                return;
            }

            var confirm = viewModel as ConfirmInteractionViewModel;
            var dialog = new ConfirmViewModel
            {
                Message = confirm?.Message,
                DialogTitle = viewModel.Title,
                CanSaveResponse = confirm?.CanSaveResponse == true,
                MessageBoxButtons = confirm == null || confirm.ShowCancelButton ? PrivaraMessageBoxButtons.OkCancel : PrivaraMessageBoxButtons.Ok,
                Mode = PrivaraMessageBoxModes.Question,
                YesButtonText = confirm?.OkButtonContent?.ToString(),
                NoButtonText = confirm?.CancelButtonContent?.ToString()
            };
            DialogService.Instance.Show(dialog, null, false);
            viewModel.DoNotShowAgain = dialog.SaveResponse;
            var command = dialog.DialogResult == PrivaraDialogResults.Yes && confirm != null ? confirm.OkCommand : viewModel.CancelCommand;
            if (command != null && command.CanExecute(null)) command.Execute(null);
        }

        public void EndInteraction(string key)
        {
            if (key != null && Behaviors.TryGetValue(key, out var behavior) && behavior.IsInteracting)
                behavior.EndInteraction();
        }

        /// <summary>
        /// Asks the user to confirm; the callback gets the answered model, then the interaction ends.
        /// </summary>
        public void ShowConfirmationDialog(string key, string message, Action<IInteractionViewModel> callback, bool showDontShowAgain = true)
        {
            Show(key, new ConfirmInteractionViewModel { Message = message, CanSaveResponse = showDontShowAgain }, callback);
        }

        /// <summary>
        /// Tells the user something, with an OK button only.
        /// </summary>
        public void ShowNotificationDialog(string key, string message, string title, Action<IInteractionViewModel> callback)
        {
            Show(key, new ConfirmInteractionViewModel { Message = message, Title = title, ShowCancelButton = false }, callback);
        }

        private void Show(string key, ConfirmInteractionViewModel viewModel, Action<IInteractionViewModel> callback)
        {
            if (string.IsNullOrWhiteSpace(key)) throw new ArgumentNullException(nameof(key));
            viewModel.ResultCallback = dialog =>
            {
                callback?.Invoke(dialog);
                EndInteraction(key);
            };
            BeginInteraction(key, viewModel);
        }
    }
}
