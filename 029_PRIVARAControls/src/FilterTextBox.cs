using System.Windows.Controls;
using System.Windows.Input;

namespace PRIVARA.Controls
{
    /// <summary>
    /// The search box of a list or form: its text filters the items shown; Ctrl+F puts the caret in it.
    /// </summary>
    public class FilterTextBox : TextBox
    {
        /// <summary>
        /// Focuses the box with its text selected; false when it can't take focus.
        /// </summary>
        public bool ActivateSearch()
        {
            if (!IsVisible || !IsEnabled)
            {
                return false;
            }

            Focus();
            Keyboard.Focus(this);
            SelectAll();
            return IsKeyboardFocusWithin;
        }
    }
}
