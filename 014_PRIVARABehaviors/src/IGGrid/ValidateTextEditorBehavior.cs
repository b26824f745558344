/*
 * Runs a caller-supplied validation callback for a grid cell's text editor and blocks an invalid
 * value from being committed. The result is shown through a border and tooltip in the inner text
 * box's template. The editor's Text is bound to this behavior's Text, so every change calls
 * OnTextChanged, which validates and refreshes the visuals. EditModeStarting captures the cell,
 * grid and row data item. EditModeStarted records the trimmed starting text, finds the template
 * parts and hooks the inner text box's LostFocus. EditModeEnding refuses an unforced end while the
 * last result is invalid, and Escape or a focus loss with an invalid value forces the edit closed
 * without keeping changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Shapes;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Editors.Events;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.IGGrid;

/// <summary>
/// Used to validate Infragistics text editors in Infragistics data grids <br />
/// Validation border will appear if IsValid == false during Escape or Enter keys <br />
/// Callback returns a string which will be displayed as a tooltip, and is bound to target element <br />
/// Callback function must be in this structure: <br />
/// [paramater] : Func object grid row item <br />
/// [paramater] : For parent rows, will be original value since all child will have same value <br />
/// [paramater] : Changed value of the editor, will be an empty string for parent rows
/// <example>
/// <code>
/// Func{object, string, string, string}
/// </code>
/// </example>
/// </summary>
public class ValidateTextEditorBehavior : Behavior<XamTextEditor>
{
    /// <summary>
    /// Template part that holds the typed text; its LostFocus drives how editing ends.
    /// </summary>
    private const string EntryTextBoxName = "PART_FocusSite";
    /// <summary>
    /// Names looked up in the inner text box's template: a border shown for invalid input and a
    /// path whose tooltip carries the error message.
    /// </summary>
    private const string ValidationName = "Validation";
    private const string ToolTipTargetName = "path";
    /// <summary>
    /// Cell hosting the editor, found at EditModeStarting; when null, EditModeStarted skips
    /// validation setup and EditModeEnded does nothing beyond the check.
    /// </summary>
    private CellValuePresenter _currentCell;
    private DataPresenterBase _grid;
    /// <summary>
    /// Row object passed as the callback's first argument; null before the first edit.
    /// </summary>
    private object _dataItem;
    private TextBox _entryTextBox;
    private Border _validation;
    private bool _isEditing;
    /// <summary>
    /// Most recent callback result; with no callback set, it is only set to true at the start of an
    /// edit.
    /// </summary>
    private bool _isValid;
    private string _originalText;
    private string _errorMessage;
    private Path _toolTipTarget;

    /// <summary>
    /// Filled from the editor's Text by the binding made in OnAttached; each change revalidates.
    /// </summary>
    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register(nameof(Text), typeof(string), typeof(ValidateTextEditorBehavior), new
            PropertyMetadata(OnTextChanged));

    /// <summary>
    /// With a null callback, ValidateValue returns early and validity keeps its last value.
    /// </summary>
    public static readonly DependencyProperty ValidationCallbackProperty =
        DependencyProperty.Register(nameof(ValidationCallback), typeof(Func<object, string, string, string>),
            typeof(ValidateTextEditorBehavior), new PropertyMetadata(null));

    public static readonly DependencyProperty IsParentRowProperty =
        DependencyProperty.Register(nameof(IsParentRow), typeof(bool), typeof(ValidateTextEditorBehavior), new
            PropertyMetadata(false));

    private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ValidateTextEditorBehavior behavior)
        {
            return;
        }

        // The new text is checked against the data item and original text captured by the current
        // or most recent edit.
        behavior.ValidateValue(e.NewValue as string);
        behavior.UpdateEditor();
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public Func<object, string, string, string> ValidationCallback
    {
        get => (Func<object, string, string, string>)GetValue(ValidationCallbackProperty);
        set => SetValue(ValidationCallbackProperty, value);
    }

    public bool IsParentRow
    {
        get => (bool)GetValue(IsParentRowProperty);
        set => SetValue(IsParentRowProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.KeyUp += AssociatedObjectKeyUp;
        AssociatedObject.EditModeStarted += AssociatedObjectEditModeStarted;
        AssociatedObject.EditModeStarting += AssociatedObjectEditModeStarting;
        AssociatedObject.EditModeEnding += AssociatedObjectEditModeEnding;
        AssociatedObject.EditModeEnded += AssociatedObjectEditModeEnded;
        // The behavior is the binding source, so every change in the editor flows into Text and
        // triggers validation.
        var binding = new Binding(nameof(Text)) { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
        AssociatedObject.SetBinding(ValueEditor.TextProperty, binding);
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.KeyUp -= AssociatedObjectKeyUp;
        AssociatedObject.EditModeStarted -= AssociatedObjectEditModeStarted;
        AssociatedObject.EditModeStarting -= AssociatedObjectEditModeStarting;
        AssociatedObject.EditModeEnding -= AssociatedObjectEditModeEnding;
        AssociatedObject.EditModeEnded -= AssociatedObjectEditModeEnded;
    }

    private void AssociatedObjectEditModeStarting(object sender, EditModeStartingEventArgs e)
    {
        // Nearest CellValuePresenter above the editor; null when the editor is not inside a grid
        // cell.
        _currentCell = AssociatedObject.GetAncestorByType<CellValuePresenter>();

        if (_currentCell == null)
        {
            return;
        }

        _grid = _currentCell.DataPresenter;
        _dataItem = _currentCell.Record.DataItem;

        if (_dataItem == null)
        {
            return;
        }

        if (!IsParentRow)
        {
            return;
        }

        // Parent rows move selection and activation from the cell to its whole record, both here
        // and again in EditModeEnded.
        _grid.SelectedItems.Records.Clear();
        _grid.SelectedItems.Records.Add(_currentCell.Record);
        _currentCell.IsActive = false;
        _currentCell.Record.IsActive = true;
    }

    private void AssociatedObjectEditModeStarted(object sender, EditModeStartedEventArgs e)
    {
        // Set before the cell check, so Escape still ends edit mode for an editor outside a grid
        // cell.
        _isEditing = true;

        if (_currentCell == null)
        {
            return;
        }

        _isValid = true;
        // Trimmed once per edit and passed to every callback run during it; for example, " abc "
        // is stored and passed as "abc".
        _originalText = Text.Trim();
        _entryTextBox = AssociatedObject.Template.FindName(EntryTextBoxName, AssociatedObject) as TextBox;

        if (_entryTextBox == null)
        {
            return;
        }

        // Removed again in EditModeEnded, so handlers from earlier edits do not pile up on the
        // text box.
        _entryTextBox.LostFocus += EntryTextBoxLostFocus;
        _validation = _entryTextBox.Template.FindName(ValidationName, _entryTextBox) as Border;
        _toolTipTarget = _entryTextBox.Template.FindName(ToolTipTargetName, _entryTextBox) as Path;
        // Validates the starting text right away, so the border is correct before any typing.
        ValidateValue(Text);
        UpdateEditor();
    }

    private void AssociatedObjectEditModeEnding(object sender, EditModeEndingEventArgs e)
    {
        // Uses the validity left by the latest OnTextChanged or EditModeStarted and does not
        // revalidate. Only an unforced end of an invalid value is turned into a discard.
        if (_isValid || e.Force)
        {
            return;
        }

        // Cancels the edit of the selected cell, but not other changes to other cells
        e.AcceptChanges = false;
    }

    private void AssociatedObjectEditModeEnded(object sender, EditModeEndedEventArgs e)
    {
        if (_grid == null || _currentCell == null)
        {
            return;
        }

        if (IsParentRow)
        {
            _grid.SelectedItems.Records.Clear();
            _grid.SelectedItems.Records.Add(_currentCell.Record);
            _currentCell.IsActive = false;
            _currentCell.Record.IsActive = true;
        }

        // Cleared after the parent-row handling; Escape and focus-loss handling check this flag.
        _isEditing = false;

        if (_entryTextBox == null)
        {
            return;
        }

        _entryTextBox.LostFocus -= EntryTextBoxLostFocus;
    }

    private void AssociatedObjectKeyUp(object sender, KeyEventArgs e)
    {
        // Escape discards the typed text through a forced end, which EditModeEnding lets through
        // regardless of validity.
        if (e.Key != Key.Escape || !_isEditing)
        {
            return;
        }

        AssociatedObject.EndEditMode(false, true);
    }

    private void EntryTextBoxLostFocus(object sender, RoutedEventArgs e)
    {
        // Ignored once the editor is out of edit mode, so EndEditMode is not called again.
        if (!AssociatedObject.IsInEditMode)
        {
            return;
        }

        // A forced end drops the invalid text; the return keeps the valid branch below from also
        // running.
        if (_isEditing && !_isValid)
        {
            AssociatedObject.EndEditMode(false, true);
            return;
        }

        // A valid value ends editing normally, so EditModeEnding accepts and commits it.
        if (_isValid)
        {
            AssociatedObject.EndEditMode(true, false);
        }
    }

    private void ValidateValue(string value)
    {
        if (ValidationCallback == null)
        {
            return;
        }

        // For example, a callback result of "Too long" sets validity to false and becomes the
        // tooltip, while null or "" marks the value valid.
        _errorMessage = ValidationCallback.Invoke(_dataItem, _originalText, value);

        if (!string.IsNullOrEmpty(_errorMessage))
        {
            _isValid = false;
            return;
        }

        _isValid = true;
    }

    private void UpdateEditor()
    {
        if (_validation == null)
        {
            return;
        }

        // The border's own tooltip is cleared and the message is put on the path; with no message,
        // the path's tooltip is left unchanged.
        _validation.ToolTip = null;

        if (_toolTipTarget != null && !string.IsNullOrEmpty(_errorMessage))
        {
            _toolTipTarget.ToolTip = _errorMessage;
        }

        // Opacity 1 shows the border for an invalid value; 0 hides it while keeping its layout
        // space.
        _validation.Opacity = !_isValid ? 1 : 0;
    }
}
