/*
 * Hosts the recompletion grid editor. It binds to the shared RecompletionCreationFormVM instance
 * and registers clipboard converters for three category columns. It then steers XamDataGrid
 * events: top-level records get the "ParentCases" layout and every nested level reuses
 * "ChildCases". Edits are refused when the view model is not editable or a combo editor is
 * read-only or disabled. Otherwise combo editors default to their first item and open their
 * dropdown, and numeric editors get focus with their text selected. Dispose undoes the
 * constructor's setup.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using PRIVARA.Common;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.GridEditor;
using PRIVARA.ViewModels.IncRec;
using Key = System.Windows.Input.Key;
using Keyboard = System.Windows.Input.Keyboard;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcRecompletions.xaml
    /// </summary>
    public partial class UcRecompletions : ISearchableFormComponent
    {
        /// <summary>
        /// This is the shared Instance rather than a new object, so the constructor, Dispose and
        /// the paste check all act on state that outlives this control.
        /// </summary>
        private readonly RecompletionCreationFormVM _vm = RecompletionCreationFormVM.Instance;

        public UcRecompletions()
        {
            InitializeComponent();
            // Initialization runs after InitializeComponent and before DataContext is assigned, so
            // bindings first see an initialized view model.
            _vm.InitializeViewModel();
            
            DataContext = _vm;
            
            //Add the converters for copy to clipboard - done in code since they refer to a cell delegate func
            DataGridClipboardHelper.AddCustomCellTypeConverter(RecompletionsDataGrid, "Classification", GridEditorDataHelper.CopyCellDataForClipboard, ValidateCellPaste);
            // Each column pairs the common copy formatter with this control's ValidateCellPaste,
            // so pasted values are filtered by the view model's editability.
            DataGridClipboardHelper.AddCustomCellTypeConverter(RecompletionsDataGrid, "Category", GridEditorDataHelper.CopyCellDataForClipboard, ValidateCellPaste);
            DataGridClipboardHelper.AddCustomCellTypeConverter(RecompletionsDataGrid, "Subcategory", GridEditorDataHelper.CopyCellDataForClipboard, ValidateCellPaste);
        }

        public void Dispose()
        {
            // Removes the converters added in the constructor before the view model is disposed
            // and the DataContext cleared.
            DataGridClipboardHelper.RemoveCustomCellTypeConverters(RecompletionsDataGrid);
            _vm.Dispose();
            DataContext = null;
        }

        #region ISearchableFormComponent

        public void OnFormDeactivated()
        {
        }

        public bool ActivateSearch()
        {
            return SearchBox.ActivateSearch();
        }

        #endregion

        #region XamDataGrid

        private void RecompletionsDataGrid_AssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
        {
            // The child layout is checked first: if "ChildCases" is missing, no layout is assigned
            // at any level, the top level included.
            var dummyLayout = RecompletionsDataGrid.FieldLayouts["ChildCases"];
            if (dummyLayout == null)
                return;
            // A null parent record means a top-level item.
            if (e.ParentExpandableFieldRecord == null)
            {
                //there is a different field layout for the first level
                var topLayout = RecompletionsDataGrid.FieldLayouts["ParentCases"];
                if (topLayout != null)
                {
                    // If "ParentCases" is missing, the grid keeps whatever layout it would pick by
                    // default.
                    e.FieldLayout = topLayout;
                }
                return;
            }

            // ReSharper disable once UnusedVariable
            var nestingDepth = e.ParentExpandableFieldRecord.NestingDepth;
            //no need to create new layouts for second and below levels.
            e.FieldLayout = dummyLayout;
        }

        /// <summary>
        /// Builds a new layout under the given key by copying each field's name, label, width,
        /// fixed location, binding type, resize flag and several settings.
        /// </summary>
        private FieldLayout CopyFieldLayout(FieldLayout defaultChildLayout, string key, int nestingDepth)
        {
            var retval = new FieldLayout() {Key = key };
            //copy over the fields to the new field layout
            foreach (var field in defaultChildLayout.Fields)
            {
                var newField = new Field(field.Name, field.Label)
                {
                    Width = field.Width, 
                    FixedLocation = field.FixedLocation, 
                    BindingType = field.BindingType, 
                    AllowResize = field.AllowResize
                };
                newField.Settings.AllowEdit = field.Settings.AllowEdit;
                newField.Settings.AllowResize = field.Settings.AllowResize;
                newField.Settings.EditorStyle = field.Settings.EditorStyle;
                newField.Settings.CellValuePresenterStyle = field.Settings.CellValuePresenterStyle;
                newField.Settings.CellClickAction = field.Settings.CellClickAction;

                // Integer division halves the depth step. Depth 1 or 2 gives 327, because (2-1)/2
                // is 0. Depth 3 gives 327-10*1=317, and depth 5 gives 307.
                if (field.Name == "Casename")
                {
                    //subtract 10px for each nesting depth unless it's the first level
                    newField.Width = nestingDepth == 1 ? new FieldLength(327) : new FieldLength(327 - 10 * ((nestingDepth - 1) / 2));
                }

                retval.FieldItems.Add(newField);
            }
            return retval;
        }

        private void OnRecompletionsDataGridEditModeStarted(object sender, EditModeStartedEventArgs e)
        {
            //fire off the XamCombeEditor's dropdown open as soon as it's opened
            if (e.Editor is XamComboEditor)
            {
                var editor = (XamComboEditor) e.Editor;

                // A read-only or disabled combo is marked handled, so it gets no default selection
                // and no dropdown.
                if (editor.IsReadOnly || !editor.IsEnabled)
                {
                    e.Handled = true;
                    return;
                }

                // An empty value (null or DBNull) gets the first item. Any exception is swallowed,
                // and the finally block still queues the dropdown to open through the dispatcher,
                // after the current edit-start work.
                try
                {
                    if (editor.Value == null || editor.Value == DBNull.Value)
                    {
                        editor.SelectedIndex = 0;
                    }
                }
                catch
                {
                    // ignored
                }
                finally
                {
                    // ReSharper disable once AsyncVoidLambda
                    Dispatcher.BeginInvoke(new Action(() => { editor.IsDropDownOpen = true; }));
                }
            }

            //select all the XamNumericEditor text
            if (e.Editor is TemplateEditor editor1)
            {
                // The numeric editor is searched for among the template host's descendants; if
                // none is found, nothing changes.
                var textBox = Infragistics.Windows.Utilities.GetDescendantFromType(editor1.Host, typeof (XamNumericEditor), true) as XamNumericEditor;
                if (textBox != null)
                {
                    textBox.Focus();
                    textBox.SelectAll();
                }
            }
        }

        private void OnRecompletionsDataGridEditModeStarting(object sender, EditModeStartingEventArgs e)
        {
            // A non-editable view model cancels every edit, whatever the editor type, before the
            // combo check is reached.
            if (!_vm.IsEditable)
            {
                e.Cancel = true;
                return;
            }
            if (e.Editor is not XamComboEditor) return;

            // ReSharper disable once ConvertIfStatementToSwitchStatement
            if (e.Editor.IsReadOnly || !e.Editor.IsEnabled)
            {
                // Cancelling here stops a locked combo before it enters edit mode; the Started
                // handler still guards the same case.
                e.Cancel = true;
            }
        }

        #region Copy & Paste

        private void OnDataGridEditModeStarted(object sender, EditModeStartedEventArgs e)
        {
            //select all the XamNumericEditor text
            if (e.Editor is TemplateEditor editor)
            {
                // Same descendant search as in OnRecompletionsDataGridEditModeStarted: focus, then
                // select all the text.
                var textBox = Infragistics.Windows.Utilities.GetDescendantFromType(editor.Host, typeof (XamNumericEditor), true) as XamNumericEditor;
                if (textBox != null)
                {
                    textBox.Focus();
                    textBox.SelectAll();
                }
            }
        }

        private void OnDataGridPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Tab commits the edit and the record, and Escape discards the changes. The event is
            // not marked handled, so the grid still receives the key. Other keys pass through
            // untouched.
            switch (e.Key)
            {
                case Key.Tab:
                    RecompletionsDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
                    break;
                case Key.Escape:
                    RecompletionsDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndDiscardChanges);
                    break;
            }
        }

        /// <summary>
        /// Returns the value to write: null if the cell or view model is null, the cell's current
        /// value when not editable (so a paste leaves it unchanged), otherwise the pasted value.
        /// </summary>
        private object ValidateCellPaste(Cell cell, object newValue)
        {
            //Always make sure that no invalid cells are updated if using the clipboard.  (CELL_1A for instance is used for input of number of hours)
            if (cell == null || _vm == null)
                return null;

            if (!_vm.IsEditable)
            {
                return cell.Value;
            }

            return newValue;
        }

        #endregion //Copy & Paste

        #endregion
    }
}
