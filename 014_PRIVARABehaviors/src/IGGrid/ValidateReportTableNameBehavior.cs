/*
 * Validates a grid cell's text editor through a caller-supplied callback and shows the result with
 * a border and tooltip from the inner text box's template. The editor's Text is bound to this
 * behavior's Text, so each change runs OnTextChanged. OnTextChanged calls the callback with the
 * row's data item, the trimmed starting text and the new text, then refreshes the visuals.
 * EditModeStarting caches the cell, grid and data item, and EditModeStarted resets validity and
 * finds the template parts. An invalid value blocks an unforced end of editing, while Escape or
 * losing keyboard focus with an invalid value forces the edit to end and discards it.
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

public class ValidateReportTableNameBehavior : Behavior<XamTextEditor>
{
    private const string EntryTextBoxName = "PART_FocusSite";
    /// <summary>
    /// Names looked up in the inner text box's template: a border whose opacity flags invalid
    /// input, and a path that carries the error tooltip.
    /// </summary>
    private const string ValidationName = "Validation";
    private const string ToolTipTargetName = "path";
    private CellValuePresenter _currentCell;
    private DataPresenterBase _grid;
    private object _dataItem;
    private TextBox _entryTextBox;
    private Border _validation;
    /// <summary>
    /// True from EditModeStarted until EditModeEnded; gates the Escape and focus-loss handling.
    /// </summary>
    private bool _isEditing;
    /// <summary>
    /// Result of the latest callback run. When no callback is set, it keeps the value
    /// EditModeStarted gave it.
    /// </summary>
    private bool _isValid;
    private string _originalText;
    private string _errorMessage;
    private Path _toolTipTarget;

    /// <summary>
    /// Target of the editor's Text through the binding made in OnAttached; every change revalidates
    /// and refreshes the visuals.
    /// </summary>
    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register(nameof(Text), typeof(string), typeof(ValidateReportTableNameBehavior), new
            PropertyMetadata(OnTextChanged));

    /// <summary>
    /// Called as (dataItem, originalText, newText) and returns an error message; null or empty
    /// means the value is valid.
    /// </summary>
    public static readonly DependencyProperty ValidationCallbackProperty =
        DependencyProperty.Register(nameof(ValidationCallback), typeof(Func<object, string, string, string>),
            typeof(ValidateReportTableNameBehavior), new PropertyMetadata(null));

    /// <summary>
    /// When true, entering and leaving edit mode select the whole record and make the record, not
    /// the cell, active.
    /// </summary>
    public static readonly DependencyProperty IsParentRowProperty =
        DependencyProperty.Register(nameof(IsParentRow), typeof(bool), typeof(ValidateReportTableNameBehavior), new
            PropertyMetadata(false));

    private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ValidateReportTableNameBehavior behavior)
        {
            return;
        }

        // Uses the data item and original text left by the current or most recent edit; both are
        // null before any edit has started.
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
        // The behavior is the binding source, so edits in the editor reach Text, and so
        // OnTextChanged, on every property change.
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
        // If there is no enclosing cell, _currentCell stays null and EditModeStarted skips all
        // validation setup.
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

        // Selection is reset to this record alone, and activation moves from the cell to its
        // record.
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

        // Resets validity so a failure from the previous edit does not carry over before the
        // validation below.
        _isValid = true;
        // The trimmed starting text is passed to the callback as the original value. Text may be
        // null for an empty cell.
        _originalText = Text?.Trim();
        _entryTextBox = AssociatedObject.Template.FindName(EntryTextBoxName, AssociatedObject) as TextBox;

        if (_entryTextBox == null)
        {
            return;
        }

        // Hooked per edit and unhooked again in EditModeEnded.
        _entryTextBox.IsKeyboardFocusedChanged += EntryTextBoxIsKeyboardFocusedChanged;
        _validation = _entryTextBox.Template.FindName(ValidationName, _entryTextBox) as Border;
        _toolTipTarget = _entryTextBox.Template.FindName(ToolTipTargetName, _entryTextBox) as Path;
        // Validates the starting text at once, so the border reflects it before any typing.
        ValidateValue(Text);
        UpdateEditor();
    }

    private void EntryTextBoxIsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is not bool boolValue)
        {
            return;
        }

        // On focus loss, an invalid value is discarded through a forced end. A valid value is
        // committed through a normal end instead, so only one branch runs.
        if (!boolValue && _isEditing && !_isValid)
        {
            AssociatedObject.EndEditMode(false, true);
        }

        if (!boolValue && _isValid)
        {
            AssociatedObject.EndEditMode(true, false);
        }
    }

    private void AssociatedObjectEditModeEnding(object sender, EditModeEndingEventArgs e)
    {
        // Revalidates the current Text, so the decision below uses a fresh callback result rather
        // than an earlier one.
        ValidateValue(Text);
        UpdateEditor();

        // A forced end, as from Escape or an invalid focus loss, is let through even while the
        // value is invalid.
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

        // Leaves the record, not the cell, selected and active after editing, matching the state
        // EditModeStarting set.
        if (IsParentRow)
        {
            _grid.SelectedItems.Records.Clear();
            _grid.SelectedItems.Records.Add(_currentCell.Record);
            _currentCell.IsActive = false;
            _currentCell.Record.IsActive = true;
        }

        _isEditing = false;
        if (_entryTextBox == null)
        {
            return;
        }

        _entryTextBox.IsKeyboardFocusedChanged -= EntryTextBoxIsKeyboardFocusedChanged;
    }

    private void AssociatedObjectKeyUp(object sender, KeyEventArgs e)
    {
        // Escape discards the typed text through a forced end, which passes the validity check in
        // EditModeEnding.
        if (e.Key != Key.Escape || !_isEditing)
        {
            return;
        }

        AssociatedObject.EndEditMode(false, true);
    }

    private void ValidateValue(string value)
    {
        if (ValidationCallback == null)
        {
            return;
        }

        // For example, a callback result of "Name in use" makes the value invalid and becomes the
        // tooltip, while null or "" marks it valid.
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

        // The border's own tooltip is cleared and the message goes on the path instead; with no
        // message, the path's tooltip is left as it was.
        _validation.ToolTip = null;

        if (_toolTipTarget != null && !string.IsNullOrEmpty(_errorMessage))
        {
            _toolTipTarget.ToolTip = _errorMessage;
        }

        // Opacity 1 shows the border when the value is invalid; 0 hides it but keeps its layout
        // space.
        _validation.Opacity = !_isValid ? 1 : 0;
    }
}
