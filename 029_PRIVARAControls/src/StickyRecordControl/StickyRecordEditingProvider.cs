/*
 * Adds keyboard and mouse editing to the StickyRecordEditors inside one StickyRecord that sits
 * above a XamDataGrid. Setting the attached EditingOrder value on an editor puts it in a static
 * registry shared by all providers. Every change to that registry makes each live provider rebuild
 * its own list, which holds the editors under its StickyRecord sorted by order, and re-attach its
 * handlers. Double-click starts editing. Tab and Shift+Tab move between editors and across into
 * grid cells, Enter jumps to a named grid cell, and Escape or losing focus ends editing. The
 * provider also listens to the grid's commands so that Shift+Tab from the grid scrolls the sticky
 * record back into view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Utilities;

namespace PRIVARA.Controls.StickyRecordControl
{
  public class StickyRecordEditingProvider : IDisposable
  {
    #region Static members

    /// <summary>
    /// The default is -1. The change callback only runs when the value actually changes, so an
    /// editor whose order is left at the default is never registered.
    /// </summary>
    public static readonly DependencyProperty EditingOrderProperty = DependencyProperty.RegisterAttached("EditingOrder", typeof(int), typeof(StickyRecord), new PropertyMetadata(-1, OnEditingOrderChanged));
    /// <summary>
    /// Keyed by editor with its order as the value. It is static, so its CollectionChanged event
    /// reaches every provider that has not been disposed.
    /// </summary>
    private static readonly ObservableCollection<KeyValuePair<StickyRecordEditor, int>> RegisteredEditors = new ObservableCollection<KeyValuePair<StickyRecordEditor, int>>();
    public static void SetEditingOrder(DependencyObject element, int value) { element.SetValue(EditingOrderProperty, value); }
    public static int GetEditingOrder(DependencyObject element) { return (int)element.GetValue(EditingOrderProperty); }
    private static void OnEditingOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var editor = d as StickyRecordEditor;
      if (editor == null) { return; }
      // KeyValuePair is a struct, so a failed search returns a default pair with a null Key, which
      // is what the check below tests for.
      var match = RegisteredEditors.FirstOrDefault(pair => Equals(pair.Key, editor));
      if (match.Key != null) { RegisteredEditors.Remove(match); }
      var value = (int)e.NewValue;
      RegisteredEditors.Add(new KeyValuePair<StickyRecordEditor, int>(editor, value));
      // Removing each handler before adding it keeps a single subscription, however often the
      // order is set.
      editor.Unloaded -= OnRegisteredEditorUnloaded;
      editor.Unloaded += OnRegisteredEditorUnloaded;
      editor.Loaded -= OnRegisteredEditorLoaded;
      editor.Loaded += OnRegisteredEditorLoaded;
    }
    /// <summary>
    /// An unloaded editor leaves the registry and so drops out of every provider's list until it is
    /// loaded again.
    /// </summary>
    private static void OnRegisteredEditorUnloaded(object sender, RoutedEventArgs e)
    {
      var match = RegisteredEditors.FirstOrDefault(pair => Equals(pair.Key, sender));
      if (match.Key != null) { RegisteredEditors.Remove(match); }
    }
    private static void OnRegisteredEditorLoaded(object sender, RoutedEventArgs e)
    {
      var editor = sender as StickyRecordEditor;
      // The Any check stops a duplicate entry when an editor that was never unloaded raises Loaded
      // again.
      if (editor == null || RegisteredEditors.Any(pair => Equals(pair.Key, editor))) { return; }
      RegisteredEditors.Add(new KeyValuePair<StickyRecordEditor, int>(editor, GetEditingOrder(editor)));
    }

    #endregion

    #region Constructor, Destructor, Dispose

    /// <summary>
    /// grid must not be null, because its ExecutingCommand event is subscribed at the end of the
    /// constructor.
    /// </summary>
    public StickyRecordEditingProvider(StickyRecord recordControl, XamDataGrid grid)
    {
      if (recordControl == null) { throw new ArgumentNullException(nameof(recordControl)); }
      _recordControl = recordControl;
      _grid = grid;
      // Builds the list before subscribing, so editors that registered before this provider
      // existed are still picked up.
      UpdateOwnedEditors();
      RegisteredEditors.CollectionChanged += OnRegisteredEditorsCollectionChanged;
      grid.ExecutingCommand += OnGridExecutingCommand;
    }
    /// <summary>
    /// Unhooking from the static registry stops later registrations from rebuilding this instance,
    /// and stops the static collection from holding a reference to it.
    /// </summary>
    public void Dispose()
    {
      if (RegisteredEditors != null) { RegisteredEditors.CollectionChanged -= OnRegisteredEditorsCollectionChanged; }
    }

    #endregion

    #region Public members

    /// <summary>
    /// Re-reads each owned editor's display value from its cell in the record.
    /// </summary>
    public void UpdateEditors() { foreach (var editor in _ownedEditors) { editor.UpdateValue(); } }
    /// <summary>
    /// ExitEditMode validates first and, for valid changed text, waits for the value to change
    /// before it leaves edit mode. An editor can therefore still be editing after this returns.
    /// </summary>
    public void EndEditingModeOnActiveEditor() { foreach (var editor in _ownedEditors) { if (editor.IsInEditMode) { editor.ExitEditMode(); } } }

    #endregion

    #region Event handlers

    private void OnRegisteredEditorsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) { UpdateOwnedEditors(); }
    private void OnEditorMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      var editor = sender as StickyRecordEditor;
      if (editor == null) { return; }
      if (editor.IsInEditMode) { return; }
      EnterEditMode(editor);
    }
    /// <summary>
    /// Validates and leaves edit mode as soon as focus goes elsewhere, including when Tab
    /// navigation moves focus into the next editor.
    /// </summary>
    private void OnEditorLostKeyboardFocus(object sender, EventArgs e)
    {
      var editor = sender as StickyRecordEditor;
      if (editor == null) { return; }
      if (!editor.IsInEditMode) { return; }
      editor.ExitEditMode();
    }
    private void OnEditorKeyDown(object sender, KeyEventArgs e)
    {
      var editor = sender as StickyRecordEditor;
      if (editor == null) { return; }
      switch (e.Key)
      {
        case Key.Tab:
          // Marking Tab handled suppresses WPF's own focus navigation. Shift counts only when it
          // is the sole modifier, so Ctrl+Shift+Tab moves forward.
          e.Handled = true;
          var backward = Keyboard.Modifiers == ModifierKeys.Shift;
          Navigate(editor, backward ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next);
          break;
        case Key.Return:
          // Enter is consumed even when NavigateDownOnEnter is off, so it never reaches the grid
          // or an outer handler.
          e.Handled = true;
          if (!_recordControl.NavigateDownOnEnter) { break; }
          Navigate(editor, FocusNavigationDirection.Down);
          break;
        case Key.Escape:
          // Escape is not marked handled and goes through the same validation as losing focus.
          // Valid changed text is still committed. In every other case only the display template
          // is restored and the cell is left untouched.
          editor.ExitEditMode();
          break;
      }
    }
    /// <summary>
    /// Only acts on the grid's Shift+Tab command. It also requires that the active cell is in
    /// column 0 of the record directly below the visible sticky record. Lowering the vertical
    /// offset by one then brings the sticky record back into view.
    /// </summary>
    private void OnGridExecutingCommand(object sender, ExecutingCommandEventArgs e)
    {
      if (e.Command != DataPresenterCommands.CellPreviousByTab) { return; }
      if (_grid.ActiveCell == null) { return; } // In Edit Mode with no cell active or in selection
      if (!(_grid.ActiveCell.Record == _recordControl.FirstVisibleDataRecord && _grid.ActiveCell.Field.ActualPosition.Column == 0 && _recordControl.Visibility == Visibility.Visible)) { return; }
      // Scroll up to reveal StickyRecord when Tab navigating through XamDataGrid
      _grid.ScrollInfo.SetVerticalOffset(_grid.ScrollInfo.VerticalOffset - 1);
    }

    #endregion

    #region Private members

    private readonly StickyRecord _recordControl;
    private readonly XamDataGrid _grid;
    /// <summary>
    /// Sorted by EditingOrder. It stays null until the registry has held at least one entry.
    /// </summary>
    private IList<StickyRecordEditor> _ownedEditors;
    private void UpdateOwnedEditors()
    {
      if (RegisteredEditors == null || RegisteredEditors.Count == 0) { return; }
      // Detaching from the old list before replacing it prevents double subscriptions on editors
      // that appear in both lists.
      DetachEditorEvents();
      // Keeps the editors whose StickyRecord ancestor is this control. OrderBy is stable, so for
      // orders 2, 0, 1 the list becomes the editors with 0, 1, 2, and equal orders keep their
      // registration order.
      var ownedEditors = (from pair in RegisteredEditors where Equals(pair.Key.GetAncestorByType<StickyRecord>(), _recordControl) orderby pair.Value select pair.Key).ToList();
      _ownedEditors = new List<StickyRecordEditor>(ownedEditors);
      AttachEditorEvents();
    }
    private void AttachEditorEvents()
    {
      if (_ownedEditors == null || _ownedEditors.Count == 0) { return; }
      foreach (var editor in _ownedEditors)
      {
        editor.MouseDoubleClick += OnEditorMouseDoubleClick;
        editor.LostKeyboardFocus += OnEditorLostKeyboardFocus;
        editor.KeyDown += OnEditorKeyDown;
      }
    }
    private void DetachEditorEvents()
    {
      if (_ownedEditors == null || _ownedEditors.Count == 0) { return; }
      foreach (var editor in _ownedEditors)
      {
        editor.MouseDoubleClick -= OnEditorMouseDoubleClick;
        editor.LostKeyboardFocus -= OnEditorLostKeyboardFocus;
        editor.KeyDown -= OnEditorKeyDown;
      }
    }
    /// <summary>
    /// Clearing the grid's active and selected items keeps grid keyboard handling from competing
    /// with the editor.
    /// </summary>
    private void EnterEditMode(StickyRecordEditor editor)
    {
      if (editor == null) { return; }
      // Deselect any active cell or record so that the editor captures all key presses and mouse cursor appears normal.
      _grid.ActiveCell = null;
      _grid.ActiveRecord = null;
      _grid.SelectedItems.Cells.Clear();
      _grid.SelectedItems.Records.Clear();
      _grid.SelectedItems.Fields.Clear();
      editor.EnterEditMode();
    }
    private void Navigate(StickyRecordEditor editor, FocusNavigationDirection direction)
    {
      if (editor == null) { throw new ArgumentNullException(nameof(editor)); }
      // Validation formats the text first. Invalid text blocks every direction, so the editor
      // stays where it is.
      editor.Validate();
      if (!editor.IsValid) { return; }
      switch (direction)
      {
        case FocusNavigationDirection.Previous:
        case FocusNavigationDirection.Next:
          NavigatePreviousNext(editor, direction);
          break;
        case FocusNavigationDirection.Down:
          NavigateDown(editor);
          break;
      }
    }
    /// <summary>
    /// Forward from the last editor starts editing in the first cell of the first visible grid
    /// record; otherwise focus passes to the next editor. Backward from the first editor goes to
    /// the last editable cell of the record before the sticky record's DataContext; otherwise to
    /// the previous editor. An editor missing from the list does nothing.
    /// </summary>
    private void NavigatePreviousNext(StickyRecordEditor editor, FocusNavigationDirection direction)
    {
      if (editor == null) { throw new ArgumentNullException(nameof(editor)); }
      var editorIndex = _ownedEditors.IndexOf(editor);
      if (editorIndex == -1) { return; }
      if (direction == FocusNavigationDirection.Next)
      {
        if (Equals(editor, _ownedEditors.Last()) && _recordControl.FirstVisibleDataRecord != null)
        {
          var cell = _recordControl.FirstVisibleDataRecord.Cells.First();
          cell.IsActive = true;
          // Async call in order to put StartEditMode command at the end of the command queue for execution.
          Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => { _grid.ExecuteCommand(DataPresenterCommands.StartEditMode, cell); }));
        }
        else if (editorIndex < _ownedEditors.Count - 1)
        {
          // The current editor exits through its LostKeyboardFocus handler once the next editor's
          // text box takes focus in OnApplyTemplate.
          _ownedEditors[editorIndex + 1].EnterEditMode();
        }
        return;
      }
      if (direction == FocusNavigationDirection.Previous)
      {
        if (Equals(editor, _ownedEditors[0]))
        {
          var currentRecord = _recordControl.DataContext as DataRecord;
          if (currentRecord == null) { return; }
          var nextCell = GetPreviousEditableCell(currentRecord);
          if (nextCell == null) { return; }
          _grid.BringCellIntoView(nextCell);
          nextCell.IsActive = true;
          _grid.ExecuteCommand(DataPresenterCommands.StartEditMode, nextCell);
        }
        else
        {
          _ownedEditors[editorIndex - 1].EnterEditMode();
        }
      }
    }
    /// <summary>
    /// Starts editing, on the first visible grid record, in the cell named by the editor's
    /// NavigateDownFieldName. Nothing happens if that name is blank or absent from the record's
    /// field layout. Unlike the Tab path, the command runs at once rather than through the
    /// dispatcher.
    /// </summary>
    private void NavigateDown(StickyRecordEditor editor)
    {
      if (editor == null) { throw new ArgumentNullException(nameof(editor)); }
      if (!_recordControl.NavigateDownOnEnter) { return; }
      if (string.IsNullOrWhiteSpace(editor.NavigateDownFieldName)) { return; }
      var currentRecord = _recordControl.FirstVisibleDataRecord;
      if (currentRecord == null) { return; }
      var fieldName = editor.NavigateDownFieldName;
      if (!currentRecord.FieldLayout.Fields.Any(field => field.Name == fieldName)) { return; }
      var cell = currentRecord.Cells[fieldName];
      cell.IsActive = true;
      _grid.ExecuteCommand(DataPresenterCommands.StartEditMode, cell);
    }
    /// <summary>
    /// Scans the previous record's fields from the highest column down and returns the first cell
    /// whose field is editable and not expandable. For example, with columns 0 to 3 and column 3
    /// read-only, it returns the column 2 cell. It returns null if no record or no such field
    /// exists.
    /// </summary>
    private Cell GetPreviousEditableCell(Record currentRecord)
    {
      if (currentRecord == null) { throw new ArgumentNullException(nameof(currentRecord)); }
      var previousDataRecord = GetPreviousRecord(currentRecord) as DataRecord;
      if (previousDataRecord == null) { return null; }
      var orderedFields = GetOrderedFields(previousDataRecord, false);
      if (!orderedFields.Any()) { return null; }
      var orderedFieldIndex = 0;
      Cell cell = null;
      while (cell == null && orderedFieldIndex < orderedFields.Count)
      {
        var field = orderedFields[orderedFieldIndex];
        cell = previousDataRecord.Cells.FirstOrDefault(cell_ => cell_.Field.Name == field.Name && field.AllowEditResolved && !field.IsExpandableResolved);
        orderedFieldIndex++;
      }
      return cell;
    }
    /// <summary>
    /// Steps back in display order. An expandable field record whose header is hidden is skipped by
    /// moving to its parent. The first record in a collection yields its parent, or its grandparent
    /// when the parent is such a hidden record. With includeChildren, an expanded previous sibling
    /// is replaced by its deepest last visible descendant.
    /// </summary>
    private Record GetPreviousRecord(Record fromRecord, bool includeChildren = true)
    {
      if (fromRecord == null) { return null; }
      if (fromRecord is ExpandableFieldRecord && !ExpandableFieldRecordIsDisplayed(fromRecord)) { return GetPreviousRecord(fromRecord.ParentRecord, includeChildren); }
      var index = fromRecord.ParentCollection.IndexOf(fromRecord);
      if (index == 0)
      {
        var parentRecord = fromRecord.ParentRecord;
        if (parentRecord is ExpandableFieldRecord && !ExpandableFieldRecordIsDisplayed(parentRecord)) { parentRecord = parentRecord.ParentRecord; }
        return parentRecord;
      }
      var previousRecord = fromRecord.ParentCollection[index - 1];
      if (includeChildren && previousRecord.HasChildren && previousRecord.IsExpanded) { return GetLastChildRecord(previousRecord); }
      return previousRecord;
    }
    /// <summary>
    /// Follows the last viewable child down while each level is expanded. If A is expanded, its
    /// last child B is expanded, and B's last child C is collapsed, the result is C. A record that
    /// is not expanded yields null.
    /// </summary>
    private Record GetLastChildRecord(Record fromRecord)
    {
      if (fromRecord == null || !fromRecord.HasChildren || !fromRecord.IsExpanded) { return null; }
      var lastChild = fromRecord.ViewableChildRecords[fromRecord.ViewableChildRecords.Count - 1];
      if (lastChild.HasChildren && lastChild.IsExpanded) { return GetLastChildRecord(lastChild); }
      return lastChild;
    }
    /// <summary>
    /// The header counts as displayed only if neither the record's field layout settings nor the
    /// presenter's own settings say NeverDisplayHeader.
    /// </summary>
    private bool ExpandableFieldRecordIsDisplayed(Record record)
    {
      if (!(record is ExpandableFieldRecord)) { return false; }
      return record.FieldLayout.FieldSettings.ExpandableFieldRecordHeaderDisplayMode != ExpandableFieldRecordHeaderDisplayMode.NeverDisplayHeader && record.DataPresenter.FieldSettings.ExpandableFieldRecordHeaderDisplayMode != ExpandableFieldRecordHeaderDisplayMode.NeverDisplayHeader;
    }
    /// <summary>
    /// Sorts by displayed column. Fields sharing a column keep their collection order.
    /// </summary>
    private IList<Field> GetOrderedFields(Record record, bool ascending = true)
    {
      if (record == null) { throw new ArgumentNullException(nameof(record)); }
      var allFields = record.FieldLayout.Fields;
      IEnumerable<Field> orderedFields;
      if (ascending) { orderedFields = allFields.OrderBy(field => field.ActualPosition.Column); }
      else { orderedFields = allFields.OrderByDescending(field => field.ActualPosition.Column); }
      return orderedFields.ToList();
    }

    #endregion
  }
}
