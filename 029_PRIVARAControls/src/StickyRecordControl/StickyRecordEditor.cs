/*
 * Shows one field of the DataRecord in its DataContext and edits it in place. While editing, it
 * swaps its Template for EditTemplate and works with a TextBox named PART_Editor in that template.
 * Typed text is checked by an optional callback whose message drives a tooltip and a visible
 * marker. Valid changed text is not written on exit; instead, the exit is deferred until Value
 * changes, and the change callback then stores the value in the grid cell and restores the display
 * template. A PropertyChanged subscription on the cell keeps Value in step with edits made in the
 * grid.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;

namespace PRIVARA.Controls.StickyRecordControl
{
  public class StickyRecordEditor : Control
  {
    #region Constants

    private const string DefaultValidationElementName = "Validation";
    private const string DefaultToolTipTargetName = "path";
    /// <summary>
    /// Without a TextBox of this name in EditTemplate, nothing is focused or tracked, and Validate
    /// always reports valid.
    /// </summary>
    private const string EditorSitePartName = "PART_Editor";

    #endregion

    #region Static members

    public static readonly DependencyProperty EditTemplateProperty = DependencyProperty.Register("EditTemplate", typeof(ControlTemplate), typeof(StickyRecordEditor), new PropertyMetadata(null));
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(StickyRecordEditor), new PropertyMetadata(null, OnValueChanged));
    public static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register("FieldName", typeof(string), typeof(StickyRecordEditor), new PropertyMetadata(null));
    public static readonly DependencyProperty NavigateDownFieldNameProperty = DependencyProperty.Register("NavigateDownFieldName", typeof(string), typeof(StickyRecordEditor), new PropertyMetadata(null));
    /// <summary>
    /// Arguments are the record's DataItem, the value when editing began, and the current text. The
    /// result is an error message, where null or whitespace means valid.
    /// </summary>
    public static readonly DependencyProperty ValidationCallbackProperty = DependencyProperty.Register("ValidationCallback", typeof(Func<object, string, string, string>), typeof(StickyRecordEditor), new PropertyMetadata(null));
    public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register("IsValid", typeof(bool), typeof(StickyRecordEditor), new PropertyMetadata(false));
    /// <summary>
    /// The default names the element, inside the editor TextBox's own template, that receives the
    /// message as its tooltip.
    /// </summary>
    public static readonly DependencyProperty ToolTipTargetNameProperty = DependencyProperty.Register("ToolTipTargetName", typeof(string), typeof(StickyRecordEditor), new PropertyMetadata(DefaultToolTipTargetName));
    /// <summary>
    /// The default names the element, in the same TextBox template, whose opacity is 1 while there
    /// is an error and 0 otherwise. Neither element is updated unless both are found.
    /// </summary>
    public static readonly DependencyProperty ValidationElementNameProperty = DependencyProperty.Register("ValidationElementName", typeof(string), typeof(StickyRecordEditor), new PropertyMetadata(DefaultValidationElementName));
    public static readonly DependencyProperty UseSystemFormattingProperty = DependencyProperty.Register("UseSystemFormatting", typeof(bool), typeof(StickyRecordEditor), new PropertyMetadata(true));

    static StickyRecordEditor() { DefaultStyleKeyProperty.OverrideMetadata(typeof(StickyRecordEditor), new FrameworkPropertyMetadata(typeof(StickyRecordEditor))); }

    #region Change callbacks

    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var editor = d as StickyRecordEditor;
      if (editor == null) { return; }
      // Only a deferred exit reacts to the change. The flag is cleared before the cell is written,
      // so the cell's PropertyChanged echo writing Value back does not run this path again.
      if (!editor._exitOnValueChanged) { return; }
      editor._exitOnValueChanged = false;
      editor._textChanged = false;
      editor._currentCell.Value = e.NewValue;
      editor.EndEditMode();
    }

    #endregion

    #endregion

    #region Constructor

    /// <summary>
    /// Follows DataContext changes so the editor tracks whichever record it is given.
    /// </summary>
    public StickyRecordEditor() { DataContextChanged += OnDataContextChanged; }

    #endregion

    #region Public members

    public ControlTemplate EditTemplate
    {
      get => (ControlTemplate)GetValue(EditTemplateProperty);
      set => SetValue(EditTemplateProperty, value);
    }
    public string Value
    {
      get => (string)GetValue(ValueProperty);
      set => SetValue(ValueProperty, value);
    }
    public string FieldName
    {
      get => (string)GetValue(FieldNameProperty);
      set => SetValue(FieldNameProperty, value);
    }
    public string NavigateDownFieldName
    {
      get => (string)GetValue(NavigateDownFieldNameProperty);
      set => SetValue(NavigateDownFieldNameProperty, value);
    }
    public Func<object, string, string, string> ValidationCallback
    {
      get => (Func<object, string, string, string>)this.GetValue(ValidationCallbackProperty);
      set => this.SetValue(ValidationCallbackProperty, value);
    }
    public bool IsValid
    {
      get => (bool)GetValue(IsValidProperty);
      set => SetValue(IsValidProperty, value);
    }
    public string ToolTipTargetName
    {
      get => (string)GetValue(ToolTipTargetNameProperty);
      set => SetValue(ToolTipTargetNameProperty, value);
    }
    public string ValidationElementName
    {
      get => (string)GetValue(ValidationElementNameProperty);
      set => SetValue(ValidationElementNameProperty, value);
    }
    public bool UseSystemFormatting
    {
      get => (bool)GetValue(UseSystemFormattingProperty);
      set => SetValue(UseSystemFormattingProperty, value);
    }
    public bool IsInEditMode { get; private set; }
    public void EnterEditMode()
    {
      // With no EditTemplate, the call does nothing and IsInEditMode stays false.
      if (EditTemplate == null) { return; }
      _originalValue = Value;
      IsValid = true;
      // The flag tells OnApplyTemplate that the next template it applies is the edit template and
      // needs wiring.
      _enteringEditMode = true;
      _displayTemplate = Template;
      Template = EditTemplate;
      IsInEditMode = true;
    }
    public void ExitEditMode(bool force = false)
    {
      // A forced exit skips validation and uses whatever IsValid already holds.
      if (!force) { Validate(); }
      // If the text is invalid, unchanged or not tied to a cell, editing ends at once and the cell
      // keeps its old value.
      if (IsValid && _currentCell != null && _textChanged)
      {
        _exitOnValueChanged = true;
        return;
      }
      _textChanged = false;
      EndEditMode();
    }
    public void UpdateValue()
    {
      // Reloads from the current DataContext without moving the cell subscription.
      if (string.IsNullOrWhiteSpace(FieldName)) { return; }
      _currentRecord = DataContext as DataRecord;
      if (_currentRecord == null)
      {
        Value = null;
        return;
      }
      _currentCell = _currentRecord.Cells[FieldName];
      Value = _currentCell.Value?.ToString();
    }
    public void Validate(bool format = true)
    {
      if (ValidationCallback == null || _editor == null || _currentRecord == null) { IsValid = true; return; }
      // Assigning different text raises TextChanged, which marks the text as changed and
      // re-validates without formatting before the outer check continues.
      if (format) { _editor.Text = _editor.Text.ToSysName(); }
      var validationOutcome = ValidationCallback(_currentRecord.DataItem, _originalValue, _editor.Text);
      var toolTipTarget = _editor.Template.FindName(ToolTipTargetName, _editor) as FrameworkElement;
      var validationTarget = _editor.Template.FindName(ValidationElementName, _editor) as UIElement;
      if (toolTipTarget != null && validationTarget != null)
      {
        toolTipTarget.ToolTip = validationOutcome;
        validationTarget.Opacity = string.IsNullOrWhiteSpace(validationOutcome) ? 0 : 1;
      }
      IsValid = string.IsNullOrWhiteSpace(validationOutcome);
    }

    #endregion

    #region Inherited members

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // Only the edit template needs wiring. Restoring the display template returns here.
      if (!_enteringEditMode) { return; }
      _editor = Template.FindName(EditorSitePartName, this) as TextBox;
      if (_editor != null)
      {
        // Focusing and selecting the text lets typing replace the whole value at once.
        Keyboard.Focus(_editor);
        _editor.SelectAll();
        _editor.TextChanged += OnEditorTextChanged;
      }
      _enteringEditMode = false;
    }

    #endregion

    #region Event handlers

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Unsubscribing from the old cell first stops a previous record's changes from overwriting
      // Value.
      if (_currentCell != null) { _currentCell.PropertyChanged -= OnCurrentCellPropertyChanged; }
      if (string.IsNullOrWhiteSpace(FieldName)) { return; }
      _currentRecord = e.NewValue as DataRecord;
      if (_currentRecord == null)
      {
        Value = null;
        return;
      }
      _currentCell = _currentRecord.Cells[FieldName];
      _currentCell.PropertyChanged += OnCurrentCellPropertyChanged;
      Value = _currentCell.Value?.ToString();
    }
    private void OnCurrentCellPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only changes to the cell's Value are mirrored. Other property notifications are ignored.
      if (e.PropertyName != "Value") { return; }
      var cell = sender as Cell;
      if (cell == null) { return; }
      Value = cell.Value?.ToString();
    }
    private void OnEditorTextChanged(object sender, TextChangedEventArgs e)
    {
      // Validates on each edit without formatting, so the text is not rewritten while the user
      // types.
      _textChanged = true;
      Validate(false);
    }

    #endregion

    #region Private members

    /// <summary>
    /// Holds the template that was in place before editing, so EndEditMode can put it back.
    /// </summary>
    private ControlTemplate _displayTemplate;
    private TextBox _editor;
    private bool _enteringEditMode;
    private bool _exitOnValueChanged;
    private bool _textChanged;
    private string _originalValue;
    private Cell _currentCell;
    private DataRecord _currentRecord;
    private void EndEditMode()
    {
      // Removing and re-adding leaves exactly one subscription to the cell, whether or not one
      // existed before.
      if (_currentCell != null) { _currentCell.PropertyChanged -= OnCurrentCellPropertyChanged; }
      _editor.TextChanged -= OnEditorTextChanged;
      // Restoring the template runs OnApplyTemplate again, which stops early because no edit is
      // being entered.
      Template = _displayTemplate;
      IsInEditMode = false;
      if (_currentCell != null) { _currentCell.PropertyChanged += OnCurrentCellPropertyChanged; }
    }

    #endregion
  }
}
