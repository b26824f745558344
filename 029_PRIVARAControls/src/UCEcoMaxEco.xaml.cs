/*
 * Code-behind for a control whose numeric text boxes are bound to the current case and are kept
 * parseable. Key filtering blocks most keys that are not digits. Each text change is checked, and
 * unparsable text is undone by reloading the bound value. MaxEcoYearsTextBox must hold an integer,
 * and any other box using these handlers must hold a double. Both handlers share the _textChanging
 * flag so that text written by this code is not filtered or validated again.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PhdEventArgs = PRIVARA.EventManager.PhdEventArgs<string>;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.Controls
{
    public partial class UcEcoMaxEco : FormBuilderClass
    {
        /// <summary>
        /// True while this code writes a text box. The TextChanged event raised by that write
        /// re-enters OnNumberTextChanged, which then returns at once.
        /// </summary>
        private bool _textChanging;
        public UcEcoMaxEco()
        {
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            IncrementalLock.SetLockType(this, StaticIncrementalPropertyEnum.EcoOptions);
            DataContext = CurrentCaseCl.Instance;
        }

        #region Disposal

        public override void Dispose()
        {
            DataContext = null;
        }

        #endregion

        #region Helpers

        private void OnNumberTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_textChanging) return;
            var textBox = sender as TextBox;
            if (textBox == null) return;
            _textChanging = true;
            if (string.IsNullOrWhiteSpace(textBox.Text))
            {
                // A cleared box becomes "0", which passes validation. Without the flag, this
                // assignment would run this handler again.
                textBox.Text = "0";
                e.Handled = true;
            }

            // Reverting counts as handling. For example, pasting "abc" fails parsing and the box
            // returns to its bound value.
            if (ValidateValue(textBox)) e.Handled = true;
            _textChanging = false;
        }

        private void OnFilterKeyDown(object sender, KeyEventArgs e)
        {
            if (_textChanging) return;
            // Keys pressed with any modifier pass unfiltered. Anything they insert, such as "!"
            // from Shift+1, fails parsing in OnNumberTextChanged and is reverted.
            if (Keyboard.Modifiers != ModifierKeys.None) return;

            switch (e.Key)
            {
                case Key.OemPeriod:
                    // A period is refused only in the years box because that box holds an integer.
                    // Other boxes accept it, but a second period, as in "1.2.", fails double
                    // parsing and is reverted.
                    if (Equals(sender, MaxEcoYearsTextBox)) e.Handled = true;
                    return;

                // Escape discards the edit. The flag keeps the TextChanged raised by the reload
                // from being validated.
                case Key.Escape:
                    _textChanging = true;
                    RevertValue(sender as TextBox);
                    _textChanging = false;
                    e.Handled = true;
                    return;
                case Key.Back:
                case Key.Tab:

                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:
                case Key.Delete:
                case Key.D0:
                case Key.D1:
                case Key.D2:
                case Key.D3:
                case Key.D4:
                case Key.D5:
                case Key.D6:
                case Key.D7:
                case Key.D8:
                case Key.D9:

                case Key.NumPad0:
                case Key.NumPad1:
                case Key.NumPad2:
                case Key.NumPad3:
                case Key.NumPad4:
                case Key.NumPad5:
                case Key.NumPad6:
                case Key.NumPad7:
                case Key.NumPad8:
                case Key.NumPad9:
                    return;
                default:
                    e.Handled = true;
                    break;
            }
        }

        private bool ValidateValue(TextBox textBox)
        {
            if (Equals(textBox, MaxEcoYearsTextBox))
            {
                if (!int.TryParse(textBox.Text, out _))
                {
                    RevertValue(textBox);
                    return true;
                }
            }
            else
            {
                if (!double.TryParse(textBox.Text, out _))
                {
                    RevertValue(textBox);
                    return true;
                }
            }
            return false;
        }

        private void RevertValue(TextBox textBox)
        {
            if (textBox == null) return;
            // UpdateTarget copies the bound source value back into Text and discards the edit. A
            // box with no binding is left as it is.
            textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
        }
        #endregion
    }
}
