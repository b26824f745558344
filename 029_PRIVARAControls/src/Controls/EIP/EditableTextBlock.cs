/*
 * Swaps its content between a read-only TextBlock and a TextBox, both bound to the control's own
 * Text property. Setting IsEditMode to true puts the box in, refreshed and focused; setting it to
 * false puts the block back. The box writes to Text only when EndEdit runs with keepText true,
 * which is how Escape throws away what was typed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace PRIVARA.Controls.Controls.EIP
{
    /// <summary>
    /// Text shown as a text block that turns into a text box while IsEditMode is set; Enter or
    /// leaving the box ends the edit, Escape ends it without keeping the typed text.
    /// </summary>
    public class EditableTextBlock : ContentControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
            typeof(EditableTextBlock), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsEditModeProperty = DependencyProperty.Register("IsEditMode", typeof(bool),
            typeof(EditableTextBlock), new PropertyMetadata(false, OnIsEditModeChanged));

        private readonly TextBlock _textBlock = new TextBlock();
        private readonly TextBox _textBox = new TextBox();

        public EditableTextBlock()
        {
            _textBlock.SetBinding(TextBlock.TextProperty, new Binding(nameof(Text)) { Source = this });
            // Explicit means typing never reaches Text on its own; only UpdateSource in EndEdit
            // copies the box's text back.
            _textBox.SetBinding(TextBox.TextProperty, new Binding(nameof(Text)) { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.Explicit });
            _textBox.LostKeyboardFocus += (s, e) => EndEdit(true);
            _textBox.KeyDown += OnTextBoxKeyDown;
            Content = _textBlock;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsEditMode
        {
            get { return (bool)GetValue(IsEditModeProperty); }
            set { SetValue(IsEditModeProperty, value); }
        }

        private static void OnIsEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (EditableTextBlock)d;
            if ((bool)e.NewValue)
            {
                // Reloads the box from Text so that text left over from an edit cancelled with
                // Escape does not show again.
                control._textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
                control.Content = control._textBox;
                control._textBox.Focus();
                control._textBox.SelectAll();
            }
            else
            {
                control.Content = control._textBlock;
            }
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                EndEdit(true);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                EndEdit(false);
                e.Handled = true;
            }
        }

        private void EndEdit(bool keepText)
        {
            // Any call after the edit has ended, such as one from the box losing focus after
            // Escape, returns here, so discarded text is never written back.
            if (!IsEditMode)
            {
                return;
            }

            if (keepText)
            {
                _textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }
            // This runs OnIsEditModeChanged, which puts the text block back as the content.
            IsEditMode = false;
        }
    }
}
