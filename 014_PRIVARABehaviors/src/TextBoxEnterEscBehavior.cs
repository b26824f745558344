using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors
{
    /// <summary>
    /// Listens on PreviewKeyDown of the attached element, so keys from any focused child are seen
    /// during tunneling. A key marked handled here is not passed on to the child's own KeyDown
    /// handling.
    /// </summary>
    public class TextBoxEnterEscBehavior : Behavior<UIElement>
    {
        #region Attached behavior properties
        public static readonly DependencyProperty CanMoveFocusProperty =
            DependencyProperty.Register("CanMoveFocus", typeof(bool), typeof(TextBoxEnterEscBehavior),
                                        new PropertyMetadata(true));
        #endregion

        public bool CanMoveFocus
        {
            get { return (bool)GetValue(CanMoveFocusProperty); }
            set { SetValue(CanMoveFocusProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
            }
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
            }

            base.OnDetaching();
        }

        // "Esc" undoes what the user has typed and "Enter" works the same as a navigate next
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var element = e.OriginalSource as UIElement;

            if (element == null)
                return;
            switch (e.Key)
            {
                case Key.Return: // Navigates to the next control based on the tabbing order

                    // With CanMoveFocus false, Enter is left unhandled and reaches the control
                    // normally.
                    if (!CanMoveFocus)
                        break;

                    e.Handled = true;

                    // Shift+Enter moves focus backward in tab order.
                    var request = new TraversalRequest(PHDWinWPFHelper.ShiftKeyIsDown
                                                     ? FocusNavigationDirection.Previous
                                                     : FocusNavigationDirection.Next);

                    // Moves the focus away from the element which raised the key press
                    element.MoveFocus(request);
                    break;

                case Key.Escape: // Resets the value of the text
                    // Escape is marked handled even when the source is not a TextBox, so controls
                    // under this element never receive it.
                    e.Handled = true;
                    var temporaryTextBox = element as TextBox;

                    if (temporaryTextBox == null)
                        return;

                    // Calls Undo up to UndoLimit times (without a bound when UndoLimit is -1),
                    // stopping once nothing is left to undo.
                    for (var i = temporaryTextBox.UndoLimit; i != 0 && temporaryTextBox.CanUndo; i--)
                    {
                        temporaryTextBox.Undo();
                    }
                    
                    break;
            }
        }
    }
}
