/*
 * Adds a DialogWindow to the interaction lifecycle. BeginInteraction creates a fresh window and
 * hooks its Closing and Closed events, and derived classes fill it in and show it. EndInteraction
 * queues the close on the dispatcher.
 */
using System;
using System.ComponentModel;
using System.Windows;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.Behaviors.Interaction
{
    public abstract class WindowInteractionBehavior<T> : InteractionBehavior<T> where T : FrameworkElement
    {
        protected DialogWindow Dialog;
        private IInteractionViewModel _viewModel;

        protected WindowInteractionBehavior()
        {
        }

        public override void BeginInteraction(IInteractionViewModel viewModel)
        {
            base.BeginInteraction(viewModel);

            _viewModel = viewModel;

            Dialog = new DialogWindow();
            // Each BeginInteraction replaces Dialog with a new window, so one instance drives one
            // dialog at a time.
            Dialog.Closing += DialogClosing;
            Dialog.Closed += DialogClosed;
        }

        public override void EndInteraction()
        {
            base.EndInteraction();
            Application.Current.Dispatcher.BeginInvoke(new Action(() => Dialog.Close()), null);
        }

        private void DialogClosing(object sender, CancelEventArgs e)
        {
            if (_viewModel == null || _viewModel.CancelCommand == null)
                return;

            if (_viewModel.Result != null)
                return;

            // While the view model has a CancelCommand and no Result, closing is vetoed and turned
            // into that command. The window closes only once Result is set.
            e.Cancel = true;

            if (_viewModel.CancelCommand.CanExecute(null))
                _viewModel.CancelCommand.Execute(null);
        }

        private void DialogClosed(object sender, EventArgs e)
        {
            // Unhooks from the closed window, but Dialog still refers to it until the next
            // BeginInteraction.
            Dialog.Closing -= DialogClosing;
            Dialog.Closed -= DialogClosed;
        }
    }
}
