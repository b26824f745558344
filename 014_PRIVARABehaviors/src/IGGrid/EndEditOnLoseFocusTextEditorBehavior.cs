/*
 * Pushes the editor's Value binding to its source when focus leaves the editor as a whole. The
 * first LostKeyboardFocus on the editor finds the PART_FocusSite text box in the template and
 * hooks its focus events. Later focus losses on the editor, while that text box is still cached,
 * update the Value binding directly. When the inner text box loses keyboard focus, it ends edit
 * mode keeping the change and updates the source. It then unhooks itself and clears the cache, so
 * the next focus loss on the editor looks the text box up again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Editors.Events;

namespace PRIVARA.Behaviors.IGGrid;

//this will end the edit and update the model on lostfocus of the entire editor; otherwise it was only lostfocus on the text box
public class EndEditOnLoseFocusTextEditorBehavior : Behavior<XamTextEditor>
{
    /// <summary>
    /// Template part name of the text box inside the editor that receives typed input.
    /// </summary>
    private const string EntryTextBoxName = "PART_FocusSite";
    /// <summary>
    /// Non-null from the editor focus loss that hooks it until the inner text box's own keyboard
    /// focus loss clears it.
    /// </summary>
    private TextBox _entryTextBox;

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.KeyUp += AssociatedObjectKeyUp;
        AssociatedObject.EditModeStarted += AssociatedObjectEditModeStarted;
        AssociatedObject.EditModeStarting += AssociatedObjectEditModeStarting;
        AssociatedObject.EditModeEnded += AssociatedObjectEditModeEnded;
        AssociatedObject.LostKeyboardFocus += AssociatedObject_LostKeyboardFocus;
    }

    private void AssociatedObject_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (_entryTextBox == null)
        {
            // FindName needs the editor as templated parent. If the part is missing, nothing is
            // hooked and the next focus loss on the editor retries.
            _entryTextBox = AssociatedObject.Template.FindName(EntryTextBoxName, AssociatedObject) as TextBox;

            if (_entryTextBox == null)
            {
                return;
            }

            _entryTextBox.LostFocus += EntryTextBoxLostFocus;
            _entryTextBox.LostKeyboardFocus += _entryTextBox_LostKeyboardFocus;
        }
        else
        {
            // Precondition: Value must be data-bound, since GetBindingExpression gives null for an
            // unbound property.
            BindingOperations.GetBindingExpression(AssociatedObject, XamTextEditor.ValueProperty).UpdateSource();
        }
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.KeyUp -= AssociatedObjectKeyUp;
        AssociatedObject.EditModeStarted -= AssociatedObjectEditModeStarted;
        AssociatedObject.EditModeStarting -= AssociatedObjectEditModeStarting;
        AssociatedObject.EditModeEnded -= AssociatedObjectEditModeEnded;
    }

    private void AssociatedObjectEditModeStarting(object sender, EditModeStartingEventArgs e)
    {
    }

    private void AssociatedObjectEditModeStarted(object sender, EditModeStartedEventArgs e)
    {
    }

    private void _entryTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // EndEditMode(true, false) commits the typed text into Value without forcing, so the
        // UpdateSource that follows pushes the committed value.
        AssociatedObject.EndEditMode(true, false);
        BindingOperations.GetBindingExpression(AssociatedObject, XamTextEditor.ValueProperty).UpdateSource();
        // Unhooking and clearing the cache switches the editor's next LostKeyboardFocus back to
        // the lookup branch.
        _entryTextBox.LostFocus -= EntryTextBoxLostFocus;
        _entryTextBox.LostKeyboardFocus -= _entryTextBox_LostKeyboardFocus;

        _entryTextBox = null;
    }

    private void AssociatedObjectEditModeEnded(object sender, EditModeEndedEventArgs e)
    {
        if (_entryTextBox == null)
        {
            return;
        }

        // Only LostFocus is removed here; the keyboard focus handler stays until it fires and
        // releases the text box.
        _entryTextBox.LostFocus -= EntryTextBoxLostFocus;
    }

    private void AssociatedObjectKeyUp(object sender, KeyEventArgs e)
    {
    }

    private void EntryTextBoxLostFocus(object sender, RoutedEventArgs e)
    {
        // Pushes Value to the source on the inner text box's routed focus loss, which can happen
        // while edit mode is still active.
        BindingOperations.GetBindingExpression(AssociatedObject, XamTextEditor.ValueProperty).UpdateSource();
    }
}
