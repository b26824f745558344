/*
 * Hosts the extended-life eco options of the current case and keeps their text boxes numeric. Like
 * the cut-off control, outside the designer it binds to the current-case singleton, subscribes to
 * "Case_Changed" and disables itself while eco options follow the incremental base case. Key
 * presses are filtered before they reach a box, and each text change is parsed afterwards; a value
 * that does not parse is replaced by the bound source value, and Escape does the same on demand.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels;

// ReSharper disable once CheckNamespace

namespace PRIVARA.Controls;

/// <summary>
/// Interaction logic for UcEcoExtendedLife.xaml
/// </summary>
public partial class UcEcoExtendedLife
{

    #region Constructor  ============================================================================================= 

    /// <summary>
    /// Default Constructor used by the XamlParser.
    /// </summary>
    public UcEcoExtendedLife()
    {
        InitializeComponent();
        if (DesignerProperties.GetIsInDesignMode(this))
        {
            return;
        }

        _lclEvent = new localEventCl();
        _onCaseChanging = OnCaseChanging;
        _lclEvent.addEventItem("Case_Changed", _onCaseChanging);

        DataContext = CurrentCaseCl.Instance;
        CheckForIncrementalDisable();
    }

    #endregion

    #region IDisposable ============================================================================================== 

    private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
    private localEventCl _lclEvent;

    public override void Dispose()
    {
        DataContext = null;
        _lclEvent?.Dispose();
        _onCaseChanging = null;
        _lclEvent = null;
    }
    #endregion IDisposable

    #region Private Methods ==========================================================================================

    private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
    {
        CheckForIncrementalDisable();
        return false;
    }

    private void CheckForIncrementalDisable()
    {
        IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.EcoOptionsIsIncremental;
        ClearValue(ToolTipProperty);
        if (IsEnabled) return;

        ToolTip = "Eco Options are linked to the incremental base case.";
        SetValue(ToolTipService.ShowOnDisabledProperty, true);
    }

    /// <summary>
    /// Set while this code writes or reverts a box's text, so the TextChanged and KeyDown handlers
    /// ignore the events their own changes raise.
    /// </summary>
    private bool _textChanging;

    private void OnNumberTextChanged(object sender, TextChangedEventArgs e)
    {
        if (_textChanging)
        {
            return;
        }

        if (sender is not TextBox textBox)
        {
            return;
        }
        _textChanging = true;

        // An emptied box becomes "0", which then passes the validation below for both integer and
        // decimal boxes.
        if (string.IsNullOrWhiteSpace(textBox.Text))
        {
            textBox.Text = "0";
            e.Handled = true;
        }

        if (ValidateValue(textBox))
        {
            e.Handled = true;
        }

        _textChanging = false;
    }

    private void OnFilterKeyDown(object sender, KeyEventArgs e)
    {
        if (_textChanging)
        {
            return;
        }
        // Any held modifier, such as Shift or Ctrl, lets the key through unfiltered.
        if ((Keyboard.Modifiers != ModifierKeys.None))
        {
            return;
        }

        switch (e.Key)
        {
            case Key.OemPeriod:
                // The period is blocked only in ExtendedLifeTextBox, which takes whole numbers;
                // other boxes keep it for decimals.
                if (!Equals(sender, ExtendedLifeTextBox))
                {
                    break;
                }

                e.Handled = true;
                return;
            case Key.Escape:
                _textChanging = true;
                // Reloads the bound source value into the box, discarding the edit.
                RevertValue(sender as TextBox);
                _textChanging = false;
                e.Handled = true;
                return;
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
            case Key.Back:
            case Key.Tab:
            case Key.Left:
            case Key.Up:
            case Key.Right:
            case Key.Down:
            case Key.Delete:
                break;
            // Everything else is swallowed, including letters and the keypad's decimal key.
            default:
                e.Handled = true;
                break;
        }
    }

    private bool ValidateValue(TextBox textBox)
    {
        // ExtendedLifeTextBox must parse as an int, every other box as a double; for example
        // "12.5" stays in a double box but is reverted in ExtendedLifeTextBox, and the method then
        // returns true.
        if (Equals(textBox, ExtendedLifeTextBox))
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
        // UpdateTarget copies the source property back into Text; with no box or no binding
        // nothing happens.
        var bindingExpression = textBox?.GetBindingExpression(TextBox.TextProperty);
        bindingExpression?.UpdateTarget();
    }

    #endregion
}
