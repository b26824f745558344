/*
 * Code-behind for an eco options control with numeric text boxes bound to CurrentCaseCl.Instance.
 * At run time it subscribes to "Case_Changed", so the enabled state is recomputed on every case
 * change as well as at construction. Key filtering refuses most keys that are not digits. A
 * TextChanged check then reloads the bound value whenever the text will not parse:
 * MinEcoYearsTextBox as an integer, and other boxes as a double. The shared _textChanging flag
 * keeps text written by this code from being filtered or validated again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using PhdEventArgs = PRIVARA.EventManager.PhdEventArgs<string>;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.Tables.CurrentCase;
namespace PRIVARA.Controls
{
    public partial class UcEcoMinEco : FormBuilderClass
    {
        /// <summary>
        /// Holds the same delegate instance that is passed to addEventItem, and Dispose releases it
        /// together with _lclEvent.
        /// </summary>
        private Func<object, PhdEventArgs, bool> _onCaseChanging;
        private localEventCl _lclEvent;
        private bool _textChanging;

        public UcEcoMinEco()
        {
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            _lclEvent = new localEventCl();
            _onCaseChanging = OnCaseChanging;
            // Every "Case_Changed" event runs OnCaseChanging, which re-evaluates the incremental
            // flag of the newly current case.
            _lclEvent.addEventItem("Case_Changed", _onCaseChanging);
            DataContext = CurrentCaseCl.Instance;
            CheckForIncrementalDisable();

        }
        
        #region Disposal

        public override void Dispose()
        {
            DataContext = null;
            // The event source is disposed before the delegate field is cleared. A second Dispose
            // call finds both fields null and does nothing further.
            _lclEvent?.Dispose();
            _onCaseChanging = null;
            _lclEvent = null;
        }

        #endregion

        #region Event Handlers

        private bool OnCaseChanging(object sender, PhdEventArgs ea)
        {
            CheckForIncrementalDisable();
            return false;
        }


        #endregion

        #region Helpers

        private void CheckForIncrementalDisable()
        {
            // While EcoOptionsIsIncremental is true, the control and its text boxes are disabled.
            // The tooltip is cleared first so that re-enabling after a case change leaves no stale
            // tooltip.
            IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.EcoOptionsIsIncremental;
            ClearValue(ToolTipProperty);
            if (IsEnabled) return;
            ToolTip = "Eco Options are linked to the incremental base case.";
            // WPF needs ShowOnDisabled here, or the tooltip on the now disabled control would not
            // show.
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }

        private void OnNumberTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_textChanging) return;
            var textBox = sender as TextBox;
            if (textBox == null) return;
            _textChanging = true;
            if (string.IsNullOrWhiteSpace(textBox.Text))
            {
                // An emptied box is set to "0". The flag set just above makes the nested
                // TextChanged from this write return at once.
                textBox.Text = "0";
                e.Handled = true;
            }

            if (ValidateValue(textBox)) e.Handled = true;
            _textChanging = false;
        }


        private void OnFilterKeyDown(object sender, KeyEventArgs e)
        {
            if (_textChanging) return;
            // Key combinations with modifiers are not filtered. Their output is checked instead by
            // ValidateValue when the text changes.
            if (Keyboard.Modifiers != ModifierKeys.None) return;

            switch (e.Key)
            {
                case Key.OemPeriod:
                    // Years are whole numbers, so a period is swallowed only there. In the double
                    // boxes a stray second period, as in "3.5.", is caught by parsing and
                    // reverted.
                    if (Equals(sender, MinEcoYearsTextBox)) e.Handled = true;
                    return;

                case Key.Escape:
                    _textChanging = true;
                    // Escape restores the bound value, and the flag stops that restore from being
                    // validated as user input.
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
                    // Digits, editing keys, navigation keys and Tab reach the box unchanged. Every
                    // other key is marked handled and so never reaches the box.
                    return;
                default:
                    e.Handled = true;
                    break;
            }
        }

        private bool ValidateValue(TextBox textBox)
        {
            if (Equals(textBox, MinEcoYearsTextBox))
            {
                // For example, "12" parses and is kept, while "12a" fails and is replaced by the
                // bound value. A true return marks the change handled.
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
            // Re-reads the binding source into Text, which undoes the edit. If there is no
            // binding, nothing happens.
            textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
        }

        #endregion
    }
}
