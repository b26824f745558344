/*
 * Replaces the grid's own paste error message with a single dialog that shows the text bound to
 * Error. Paste errors are marked handled and the grid's message is suppressed. A flag lets only
 * the first error of a burst queue a deferred dialog, and the flag is cleared once that dialog has
 * been shown, so a later paste can report again.
 */
using System.Windows;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Behaviors.IGGrid
{
    public class CustomPasteErrorBehavior : Behavior<XamDataGrid>
    {
        static public readonly DependencyProperty ErrorProperty = DependencyProperty.Register("Error", typeof(string), typeof(CustomPasteErrorBehavior), new PropertyMetadata(null));

        public string Error
        {
            get
            {
                return (string)GetValue(ErrorProperty);
            }

            set
            {
                SetValue(ErrorProperty, value);
            }
        }

        private readonly DialogUtility _dialogUtility;
        private bool _operationError;

        public CustomPasteErrorBehavior()
        {
            _dialogUtility = new DialogUtility();
        }

        protected override void OnAttached()
        {
            AssociatedObject.ClipboardOperationError += OnAssociatedObjectClipboardOperationError;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.ClipboardOperationError -= OnAssociatedObjectClipboardOperationError;
        }

        private void OnAssociatedObjectClipboardOperationError(object sender, ClipboardOperationErrorEventArgs e)
        {
            // Errors from other clipboard operations fall through to the grid's default handling.
            if (e.Operation != ClipboardOperation.Paste)
            {
                return;
            }

            e.Handled = true;
            e.DisplayErrorMessage = false;

            // A dialog is already queued, so further errors from the same paste are swallowed
            // without opening another one.
            if (_operationError)
            {
                return;
            }

            _operationError = true;

            void OnOperationErrorInvoked()
            {
                DisplayError(Error);
                _operationError = false;
            }

            // Going through the dispatcher makes the dialog open after the current event handling
            // returns.
            Dispatcher.BeginInvoke(new System.Action(OnOperationErrorInvoked));
        }

        private void DisplayError(string error)
        {
            if (string.IsNullOrWhiteSpace(error))
            {
                return;
            }

            _dialogUtility.ShowError(error);
        }
    }
}
