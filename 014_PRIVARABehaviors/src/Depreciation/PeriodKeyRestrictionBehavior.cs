/*
 * Limits keyboard input on the attached combo editor to digits from the main row or the numeric
 * keypad, plus Return and Tab. Every other key, including Backspace, Delete and the arrows, is
 * marked handled in KeyDown, so later handlers that skip handled events never see it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

using Infragistics.Windows.Editors;

using Behavior = System.Windows.Interactivity.Behavior;

namespace PRIVARA.Behaviors.Depreciation
{
    public class PeriodKeyRestrictionBehavior : Behavior<XamComboEditor>
    {
        #region Overrides

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.KeyDown += OnAssociatedObjectKeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.KeyDown -= OnAssociatedObjectKeyDown;
        }
        #endregion // Overrides

        #region Event Handlers

        /// <summary>
        /// Handled is true for any key outside the allowed set; Key.NumPad7 or Key.Tab leaves it
        /// false, while Key.A or Key.Back sets it true.
        /// </summary>
        private void OnAssociatedObjectKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = e.Key != Key.NumPad0 &&
                e.Key != Key.NumPad1 &&
                e.Key != Key.NumPad2 &&
                e.Key != Key.NumPad3 &&
                e.Key != Key.NumPad4 &&
                e.Key != Key.NumPad5 &&
                e.Key != Key.NumPad6 &&
                e.Key != Key.NumPad7 &&
                e.Key != Key.NumPad8 &&
                e.Key != Key.NumPad9 &&
                e.Key != Key.D0 &&
                e.Key != Key.D1 &&
                e.Key != Key.D2 &&
                e.Key != Key.D3 &&
                e.Key != Key.D4 &&
                e.Key != Key.D5 &&
                e.Key != Key.D6 &&
                e.Key != Key.D7 &&
                e.Key != Key.D8 &&
                e.Key != Key.D9 &&
                e.Key != Key.Return &&
                e.Key != Key.Tab;
        }
        #endregion // Event Handlers
    }
}
