using System;
using System.Linq;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Editors.Events;
using System.Data;
using System.Windows;
using System.Windows.Interactivity;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;
using EditModeEndingEventArgs = Infragistics.Windows.DataPresenter.Events.EditModeEndingEventArgs;

namespace PRIVARA.Behaviors.IGGrid
{
  /// <summary>
  /// Base for grid behaviours whose fields are set up at run time; subclasses supply field setup,
  /// row-edit marking and date checks, while this class filters edits before they are committed.
  /// </summary>
  public abstract class DataGridDynamicColumnsBehavior : Behavior<XamDataGrid>
  {
    public static readonly DependencyProperty TableDataProperty =
      DependencyProperty.Register("TableData", typeof(DataView), typeof(DataGridDynamicColumnsBehavior), 
        new PropertyMetadata(null));

    public static readonly DependencyProperty DateMaskProperty =
      DependencyProperty.Register("DateMask", typeof(string), typeof(DataGridDynamicColumnsBehavior), 
        new PropertyMetadata(null));

    public XamDataGrid DataGrid { get; private set; }

    public DataView TableData
    {
      get { return (DataView)GetValue(TableDataProperty); }
      set { SetValue(TableDataProperty, value); }
    }

    public string DateMask
    {
      get { return (string)GetValue(DateMaskProperty); }
      set { SetValue(DateMaskProperty, value); }
    }

    protected abstract void OnViewModelChanged();
    protected abstract void InitializeFieldData();
    protected abstract void MarkRowAsEdited(DataRecord record, Cell cell, object newValue);
    protected abstract bool ValidateDate(DataRecord record, DateTime date, string displayString);

    #region Overrides

    protected override void OnAttached()
    {
      base.OnAttached();

      DataGrid = AssociatedObject;
      DataGrid.Loaded += OnDataGridLoaded;
      DataGrid.FieldLayoutInitialized += OnDataGridFieldsInitialized;
      DataGrid.DataContextChanged += OnDataGridDataContextChanged;
      DataGrid.EditModeEnding += OnDataGridEditModeEnding;
    }

    protected override void OnDetaching()
    {
      base.OnDetaching();

      // OnDetaching can run without a prior attach, so DataGrid may still be null here.
      if (DataGrid == null)
        return;

      DataGrid.Loaded -= OnDataGridLoaded;
      DataGrid.FieldLayoutInitialized -= OnDataGridFieldsInitialized;
      DataGrid.DataContextChanged -= OnDataGridDataContextChanged;
      DataGrid.EditModeEnding -= OnDataGridEditModeEnding;

      // clear grid data and field settings
      ClearDataGrid();
    }

    /// <summary>
    /// Detaching ends here: the grid reference and both properties are nulled, so the behaviour
    /// holds no data afterwards and cannot reach the grid again without another attach.
    /// </summary>
    protected virtual void ClearDataGrid()
    {
      if (DataGrid == null)
        return;

      // clear all source data
      DataGrid.DataSource = null;

      // IG bug causing memory leak on fields editors
      DataGrid.FieldSettings.EditorStyle = null;
      DataGrid.FieldSettings.CellValuePresenterStyle = null;

      // Styles, converters and constraints are also cleared on every field, because clearing the
      // grid-level defaults alone leaves the per-field settings in place.
      foreach (var fieldLayout in DataGrid.FieldLayouts)
      {
        foreach (var field in fieldLayout.Fields)
        {
          ClearField(field);
        }
      }

      // clear properties
      DataGrid = null;
      TableData = null;
      DateMask = null;
    }

    protected virtual void ClearField(Field field)
    {
      // IG bug causing memory leak on fields editors
      if (field.Settings.EditorStyle != null)
        field.Settings.EditorStyle = null;
      if (field.Settings.CellValuePresenterStyle != null)
        field.Settings.CellValuePresenterStyle = null;

      // clear any default formats or custom converters (prevent a memory leak)
      field.Converter = null;
      field.ValueConstraint = null;
    }

    private void OnDataGridLoaded(object sender, RoutedEventArgs e)
    {
      OnDataGridLoaded();
      InitializeFieldData();
    }

    private void OnDataGridDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      OnViewModelChanged();
    }

    private void OnDataGridFieldsInitialized(object sender, FieldLayoutInitializedEventArgs e)
    {
      // Field layouts can be initialized before the grid loads; OnDataGridLoaded does the first
      // setup, so this only handles layouts created later.
      if (DataGrid == null || !DataGrid.IsLoaded)
        return;

      InitializeFieldData();
    }

    protected virtual void OnDataGridLoaded()
    {
    }

    // looks for style in resource by it's name. If no style found looks for default style by it's type
    protected Style FindEditorStyle(string styleName, Type editorType)
    {
      var style = DataGrid?.TryFindResource(styleName) as Style;
      return style ?? (DataGrid?.TryFindResource(editorType) as Style);
    }

    private void OnDataGridEditModeEnding(object sender, EditModeEndingEventArgs e)
    {
      // Cancelled or already rejected edits are left alone, so no check runs and no row is marked.
      if (e.Reason == EditModeEndingReason.UserCancel || e.Cancel || !e.AcceptChanges || e.Editor == null)
        return;

      // The finally block lets a row be marked even if a value check throws, as long as
      // AcceptChanges is still true.
      try
      {
        switch (e.Editor)
        {
          case XamComboEditor _:
            e.AcceptChanges = OnComboValueChanged((XamComboEditor)e.Editor);
            break;
          case XamDateTimeEditor _:
            e.AcceptChanges = OnDateTimeValueChanged((XamDateTimeEditor)e.Editor);
            break;
          default:
            e.AcceptChanges = OnEditorValueChanged(e.Editor);
            break;
        }
      }
      finally
      {
        // mark row as edited and allow to run special behavior
        if (e.AcceptChanges && e.Editor.Value != e.Editor.OriginalValue)
        {
          try
          {
            MarkRowAsEdited(e.Cell.Record, e.Cell, e.Editor.Value);
          }
          catch (Exception ex)
          {
            ex.GuiLogError(LogCl.Instance);
          }
        }
      }
    }

    /// <summary>
    /// Returning false rejects the edit, so a date cannot be cleared; an unchanged value is
    /// accepted without parsing.
    /// </summary>
    protected virtual bool OnDateTimeValueChanged(XamDateTimeEditor editor)
    {
      // check for dirty state
      if (editor.OriginalValue == editor.Value)
        return true;

      // check for empty value
      if (editor.Value == null || editor.Value == DBNull.Value)
        return false;

      // try to parse date
      if (!DateTime.TryParse(editor.Text, out var result))
        return false;

      return ValidateDate(editor.DataContext as DataRecord, result, editor.Text);
    }

    protected virtual bool OnComboValueChanged(XamComboEditor editor)
    {
      // check for empty value
      if (editor.Value == null || editor.Value == DBNull.Value)
        return false;

      // any valid change in combo means a selection was made
      string changedValue = editor.Value.ToString();

      //if current value is the same as original and selected text is available, then make it an updated value
      if (editor.Value == editor.OriginalValue && !string.IsNullOrWhiteSpace(editor.SelectedText) && editor.SelectedText != changedValue)
        changedValue = editor.SelectedText;

      // check value once again
      if (string.IsNullOrWhiteSpace(changedValue))
        return false;

      // if IS-A list
      if (editor.ItemsSource is System.Collections.Generic.List<string> strings)
      {
        // check for List<string> values (exact match)
        if (!strings.Any(item => item == changedValue))
        {
          // normalize value for partial match
          changedValue = changedValue.Trim().ToLower();

          // require more than one character
          if (changedValue.Length > 1)
          {
            // check for first partial match
            string selectedItem = strings.FirstOrDefault(item => item.ToLower().Contains(changedValue));
            if (selectedItem != null)
            {
              editor.Value = selectedItem;
              return true;
            }
          }
          return false;
        }

        return true;
      }

      return true;
    }

    /// <summary>
    /// An empty value becomes the type's default ("" for string, 0 for int or double); an empty
    /// value of any other type rejects the edit.
    /// </summary>
    protected virtual bool OnEditorValueChanged(ValueEditor editor)
    {
      // check for empty or invalid value (allow to set 0 instead of nulls or empty values)
      if (editor.Value == null || editor.Value == DBNull.Value)
      {
        if (editor.ValueType == typeof(string))
        {
          editor.Value = string.Empty;
          return true;
        }

        if (editor.ValueType == typeof(double))
        {
          editor.Value = 0.0;
          return true;
        }

        if (editor.ValueType == typeof(int))
        {
          editor.Value = 0;
          return true;
        }

        return false;
      }

      return true;
    }

    #endregion
  }
}
