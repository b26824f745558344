/*
 * Validates in-place edits of a report group name in a XamTextEditor hosted in a grid cell. Edit
 * mode is refused for rows that ReportGroupData.CanModifyRow rejects. While editing, each change
 * of Text checks the row/trimmed-text pair against SaveGroupCommand.CanExecute and tints the focus
 * rectangle. Invalid text keeps the editor open. When the text has really changed, the edit ends
 * by executing SaveGroupCommand with that pair. The handlers share the cell, grid, row and
 * original text captured as editing begins.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Editors.Events;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.Reports;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace PRIVARA.Behaviors.Reports;

public class ValidateEditorBehavior : Behavior<XamTextEditor>
{
	#region Dependency Properties

	/// <summary>
	/// Every change, whether from the bound editor or from outside, reruns UpdateEditor, which acts
	/// only while IsEditing is true.
	/// </summary>
	public static readonly DependencyProperty TextProperty =
		DependencyProperty.Register("Text", typeof(string), typeof(ValidateEditorBehavior), new PropertyMetadata(OnTextChanged));

	public static readonly DependencyProperty SaveGroupCommandProperty =
		DependencyProperty.Register("SaveGroupCommand", typeof(ICommand), typeof(ValidateEditorBehavior), new PropertyMetadata(null));

	/// <summary>
	/// True from EditModeStarted until EditModeEnded, and it gates validation, Escape handling and
	/// cancelling on focus loss.
	/// </summary>
	public static readonly DependencyProperty IsEditingProperty =
		DependencyProperty.Register("IsEditing", typeof(bool), typeof(ValidateEditorBehavior), new PropertyMetadata(false));

	//------------------Main Dependency Property Accessors-----------------------
	private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is not ValidateEditorBehavior behavior) return;

		behavior.UpdateEditor();
	}

	public string Text
	{
		get => (string)GetValue(TextProperty);
		set => SetValue(TextProperty, value);
	}

	public ICommand SaveGroupCommand
	{
		get => (ICommand)GetValue(SaveGroupCommandProperty);
		set => SetValue(SaveGroupCommandProperty, value);
	}

	public bool IsEditing
	{
		get => (bool)GetValue(IsEditingProperty);
		set => SetValue(IsEditingProperty, value);
	}

	#endregion Dependency Properties

	#region Fields

	//-----------------------------Static Declarations-------------------------------
	private const string EntryTextBoxName = "PART_FocusSite";
	private const string AccentBrushName = "MainAccentBrush";
	private const string InvalidBrushName = "MainInvalidBrush";
	private const string FocusedRectangleName = "FocusedRectangle";

	private Brush _accentBrush;
	private Brush _invalidBrush;

	private Rectangle _validRectangle;
	private TextBox _entryTextBox;
	/// <summary>
	/// Last pair checked by UpdateEditor and the argument SaveGroupCommand receives, so it holds
	/// the text as of the latest Text change.
	/// </summary>
	private KeyValuePair<DataRowView, string> _pair;
	private DataRowView _dataItem;
	/// <summary>
	/// Reset to true at each edit start and recomputed on each text change. While it is false,
	/// EditModeEnding refuses any end that is not forced.
	/// </summary>
	private bool _isValid;
	private DataPresenterBase _grid;
	private CellValuePresenter _currentCell;
	/// <summary>
	/// Trimmed text at edit start; text that trims back to it counts as valid and skips saving.
	/// </summary>
	private string _originalText;

	#endregion Fields

	#region Methods

	//------------------------------Main Methods-----------------------------------
	protected override void OnAttached()
	{
		base.OnAttached();

		AssociatedObject.KeyUp += AssociatedObjectKeyUp;
		AssociatedObject.EditModeStarted += AssociatedObjectEditModeStarted;
		AssociatedObject.EditModeStarting += AssociatedObjectEditModeStarting;
		AssociatedObject.EditModeEnding += AssociatedObjectEditModeEnding;
		AssociatedObject.EditModeEnded += AssociatedObjectEditModeEnded;

		// Bind text the text box
		var binding = new Binding("Text")
		{
			Source = this,
			UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
		};
		// PropertyChanged pushes editor text into Text on each change instead of waiting for focus
		// loss, so validation follows typing.
		AssociatedObject.SetBinding(ValueEditor.TextProperty, binding);

		// Find resources
		_accentBrush = AssociatedObject.TryFindResource(AccentBrushName) as Brush;
		// Looked up once at attach; a missing resource leaves the brush null, so the rectangle
		// gets no fill.
		_invalidBrush = AssociatedObject.TryFindResource(InvalidBrushName) as Brush;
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

	//----------------------------Event Handles----------------------------------
	private void AssociatedObjectEditModeStarting(object sender, EditModeStartingEventArgs e)
	{
		// Grab cell
		_currentCell = AssociatedObject.GetAncestorByType<CellValuePresenter>();
		if (_currentCell == null) return;

		_grid = _currentCell.DataPresenter;
		_dataItem = _currentCell.Record.DataItem as DataRowView;
		// A cell without a DataRowView item, or with a detached row, skips the ownership check and
		// leaves the event unchanged.
		if (_dataItem == null || _dataItem.Row.RowState == DataRowState.Detached) return;

		// See if cell is the owner of the row being edited
		var data = new ReportGroupData();
		e.Cancel = !data.CanModifyRow(_dataItem);
		// A refused edit selects the whole record and makes it active instead of the cell.
		if (!e.Cancel) return;

		// Select cell
		_grid.SelectedItems.Records.Clear();
		_grid.SelectedItems.Records.Add(_currentCell.Record);
		_currentCell.IsActive = false;
		_currentCell.Record.IsActive = true;
	}
	private void AssociatedObjectEditModeStarted(object sender, EditModeStartedEventArgs e)
	{
		// Set up validation highlighting
		IsEditing = true;
		if (_currentCell == null) return;
		_isValid = true;
		_originalText = Text.Trim();

		// PART_FocusSite comes from the editor's template and FocusedRectangle from that text
		// box's own template. A null text box means no focus handler and no highlighting.
		_entryTextBox = AssociatedObject.Template.FindName(EntryTextBoxName, AssociatedObject) as TextBox;
		if (_entryTextBox == null) return;
		_entryTextBox.IsKeyboardFocusedChanged += EntryTextBoxIsKeyboardFocusedChanged;
		_validRectangle = _entryTextBox.Template.FindName(FocusedRectangleName, _entryTextBox) as Rectangle;
	}
	private void EntryTextBoxIsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		// Losing keyboard focus force-ends an invalid edit without accepting it, and ends a valid
		// one with its changes accepted.
		if ((bool)e.NewValue == false && IsEditing && !_isValid)
			AssociatedObject.EndEditMode(false, true);
		if ((bool)e.NewValue == false && _isValid)
			AssociatedObject.EndEditMode(true, false);
	}
	private void AssociatedObjectEditModeEnding(object sender, EditModeEndingEventArgs e)
	{
		// Cancel ending if the box isn't valid
		if (_isValid || e.Force) return;
		// A forced end always passes; otherwise invalid text keeps the editor open with its
		// changes not accepted.
		e.AcceptChanges = false;
		e.Cancel = true;
	}
	private void AssociatedObjectEditModeEnded(object sender, EditModeEndedEventArgs e)
	{
		// Stop if grid or cell is null
		if (_grid == null || _currentCell == null) return;

		// Reset editing cell
		_grid.SelectedItems.Records.Clear();
		_grid.SelectedItems.Records.Add(_currentCell.Record);
		_currentCell.IsActive = false;
		_currentCell.Record.IsActive = true;

		// From here on UpdateEditor stops recomputing, so _pair keeps the last edited value for
		// the save below.
		IsEditing = false;

		// Remove event handle
		if (_entryTextBox != null)
			_entryTextBox.IsKeyboardFocusedChanged -= EntryTextBoxIsKeyboardFocusedChanged;

		// Update group if needed
		if (SaveGroupCommand == null || Text.Trim() == _originalText) return;

		// Leverage MVVM to save group
		SaveGroupCommand.Execute(_pair);
	}

	private void AssociatedObjectKeyUp(object sender, KeyEventArgs e)
	{
		// Cancel editing on escape
		if (e.Key != Key.Escape || !IsEditing) return;
		// Escape discards the edit and forces the end, which bypasses the validity check in
		// EditModeEnding.
		AssociatedObject.EndEditMode(false, true);
	}

	//-----------------------------Private Methods-------------------------------
	private void UpdateEditor()
	{
		// Make sure we only update this while editing
		if (SaveGroupCommand == null || !IsEditing) return;

		_pair = new KeyValuePair<DataRowView, string>(_dataItem, Text.Trim());
		// For example, editing "Sales" to " Sales " trims back to the original and counts as valid
		// without calling CanExecute. Any other text is valid only if the command accepts the
		// pair.
		_isValid = Text.Trim() == _originalText || SaveGroupCommand.CanExecute(_pair);

		if (_validRectangle == null) return;
		_validRectangle.Fill = _isValid ? _accentBrush : _invalidBrush;
	}
	#endregion Methods
}
