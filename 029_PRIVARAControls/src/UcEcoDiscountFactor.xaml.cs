/*
 * Edits a numeric value bound to the current case and keeps its text parseable as a double. A key
 * filter lets through only digits, the numpad decimal point, Tab, Backspace, Delete and the arrow
 * keys, and Escape restores the bound value. Text that fails to parse is reverted by refreshing it
 * from its binding. The shared _textChanging flag stops the handlers from reacting to text changes
 * they make themselves.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcEcoDiscountFactor.xaml
    /// </summary>
    public partial class UcEcoDiscountFactor
    {
        #region Declarations

        /// <summary>
        /// Set while a handler rewrites the text, so the TextChanged raised by that rewrite
        /// (setting "0" or UpdateTarget) returns at once instead of re-entering.
        /// </summary>
        private bool _textChanging;

        #endregion //Declarations

        public UcEcoDiscountFactor()
        {
            InitializeComponent();
            // The designer gets no lock type and no data context.
            if ( DesignerProperties.GetIsInDesignMode( this ) )
            {
                return;
            }
            IncrementalLock.SetLockType(this, StaticIncrementalPropertyEnum.EcoOptions);
            DataContext = CurrentCaseCl.Instance;
        }

        public override void Dispose()
        {
            // Detaches the bindings from the shared case instance.
            DataContext = null;
        }

        private void OnNumberTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_textChanging)
            {
                return;
            }
            var textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }
            _textChanging = true;

            // Empty or blank text becomes "0", which then parses, so ValidateValue leaves it in
            // place.
            if (string.IsNullOrWhiteSpace(textBox.Text))
            {
                textBox.Text = @"0";
                e.Handled = true;
            }
            // For example "1.2.3" fails to parse, so the bound value replaces it.
            if (ValidateValue(textBox))
            {
                e.Handled = true;
            }
            _textChanging = false;
        }

        private void OnFilterKeyDown(object sender, KeyEventArgs e)
        {
            // When any modifier such as Shift or Ctrl is held, the key is not filtered.
            if (_textChanging || Keyboard.Modifiers != ModifierKeys.None)
            {
                return;
            }
            switch (e.Key)
            {
                case Key.Escape:
                    _textChanging = true;
                    RevertValue(sender as TextBox);
                    _textChanging = false;
                    e.Handled = true;
                    return;

                case Key.Tab:
                case Key.Back:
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
                case Key.Decimal:
                    break;

                // Letters, the minus sign and the main keyboard's OemPeriod key are swallowed, so
                // a decimal point comes only from the numpad Decimal key.
                default:
                    e.Handled = true;
                    break;
            }
        }

        private bool ValidateValue(TextBox textBox)
        {
            double value;
            // TryParse uses the current culture's number format.
            if (!double.TryParse(textBox.Text, out value))
            {
                RevertValue(textBox);
                return true;
            }
            return false;
        }

        private void RevertValue(TextBox textBox)
        {
            if (textBox == null)
            {
                return;
            }
            // UpdateTarget copies the source value back into Text; without a binding the text
            // stays as it is.
            var expression = textBox.GetBindingExpression(TextBox.TextProperty);
            if (expression != null)
            {
                expression.UpdateTarget();
            }
        }
    }
}
