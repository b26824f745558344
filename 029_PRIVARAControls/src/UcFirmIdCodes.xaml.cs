/*
 * Shows the current case's id codes in the IdList grid and edits them through editors built for
 * each row. InitializeRecord builds a typed editor style once for each data record, bound to the
 * row's StringValue, DoubleValue or DateValue. Paste writes one clipboard row into each grid row,
 * starting at the selected cell. Keyboard and command handlers skip non-editable cells on Tab and
 * move up or down on Enter. A blank edit becomes a call to the case's clear command. The shared
 * _cellEnding flag stops OnFormDeactivated from committing the record while that clear is running.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Utilities;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Editors.Events;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Ribbon.Events;
using Infragistics.Windows.Selection;
using Infragistics.Windows.Themes;


namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcIdCodes.xaml
    /// </summary>
    public partial class UcIdCodes : UserControl, ISearchableFormComponent, IFormBuilderComponent
    {
        /// <summary>
        /// True only while IdList_OnEditModeEnding runs; it blocks re-entry into that handler and a
        /// commit from OnFormDeactivated in the meantime.
        /// </summary>
        private bool _cellEnding;
        
        #region Constructor

        public UcIdCodes()
        {
            InitializeComponent();
            // In the designer the constructor stops here, so no case view model is attached.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            DataContext = PRIVARA.ViewModels.CurrentCaseCl.Instance;
        }

        #endregion

        #region IDisposableComponent

        public void Dispose()
        {
        }

        #endregion

        #region IFormComponent

        public void OnFormDeactivated()
        {
            // Committing while an edit-ending is already in progress would end edit mode a second
            // time, so it is skipped.
            if (_cellEnding)
                return;

            // Commits any pending cell edit so a value typed into the grid is not lost when the
            // form loses focus.
            IdList.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);

        }

        #endregion

        #region Search

        /// <summary>
        /// Activate Search
        /// </summary>

        public bool ActivateSearch()
        {
            return SearchBox.ActivateSearch();
        }

        #endregion

        #region Q Events

        #region Paste
        /// <summary>
        /// Paste Clipboard Data
        /// </summary>
#pragma warning disable IDE1006 // Naming Styles
        private void PasteExecuted(object sender, ExecutedRoutedEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            var dataGrid = sender as XamDataGrid;

            if (dataGrid == null)
            {
                return;
            }

            // Shows the busy cursor before parsing; each exit path below turns it off again.
            MouseManager.SetCursor(true);

            var clipboardData = ClipboardHelper.ParseClipboardData();

            if (clipboardData == null)
            {
                // This return comes before the try block, so the finally does not run and the
                // cursor is reset here.
                MouseManager.SetCursor(false);
                return;
            }

            try
            {
                // An empty clipboard or an empty selection ends the paste; the finally still
                // resets the cursor.
                if (clipboardData.Count <= 0 || dataGrid.SelectedItems.Any() == false)
                {
                    return;
                }

                ViewModels.CaseIdCodeEntryCl startingItem = null;

                // A starting row is taken only from a cell selection; when a whole DataRecord is
                // selected, startingItem stays null and nothing is pasted.
                if ((dataGrid.SelectedItems.Records.Count == 0 || !(dataGrid.SelectedItems.Records[0] is DataRecord)) && dataGrid.SelectedItems.Cells.Count > 0)
                {
                    startingItem = dataGrid.SelectedItems.Cells[0].Record.DataItem as ViewModels.CaseIdCodeEntryCl;
                }

                if (startingItem == null)
                {
                    return;
                }

                // With two or more columns in the first clipboard row, column 1 is read and column
                // 0 is treated as a label. For example, "Name<TAB>ABC" pastes "ABC", while a
                // single column "ABC" uses column 0.
                var offset = (clipboardData[0].Count() > 1) ? 1 : 0;

                var view = dataGrid.DataSource as ListCollectionView;

                if (view == null)
                {
                    return;
                }

                // Moving the view's current item to the starting row turns the selected cell into
                // an index into the view.
                view.MoveCurrentTo(startingItem);

                // CurrentPosition is -1 when the item is not in the view; the paste then starts at
                // the first row.
                var start = view.CurrentPosition;

                if (start == -1)
                    start = 0;

                // The loop runs at most one time per view item and stops early when the clipboard
                // runs out of rows. Clipboard row i goes to view row start+i. For example, with 3
                // clipboard rows and a start of 4, rows 4, 5 and 6 are written.
                for (int i = 0; i < view.Cast<ViewModels.CaseIdCodeEntryCl>().Count(); i++)
                {
                    try
                    {
                        // When there are more grid rows than clipboard rows, the paste ends here.
                        if (i >= clipboardData.Count)
                        {
                            break;
                        }

                        // When start passes the last view item, ElementAt throws; the outer
                        // per-row catch logs it, and later iterations fail the same way.
                        ViewModels.CaseIdCodeEntryCl field = view.Cast<ViewModels.CaseIdCodeEntryCl>().ElementAt(start);

                        try
                        {
                            // The clipboard text is converted to the row's variant type; rows of
                            // any other type are skipped.
                            switch (field.CorpIdCodeType)
                            {
                                case PhdVariantType.String:
                                    field.StringValue = clipboardData[i][offset];
                                    break;
                                case PhdVariantType.Double:
                                    // Text that does not parse as a number or date throws here;
                                    // the inner catch logs it, and only that row is skipped.
                                    field.DoubleValue = Convert.ToDouble(clipboardData[i][offset]);
                                    break;
                                case PhdVariantType.DateTime:
                                    field.DateValue = Convert.ToDateTime(clipboardData[i][offset]);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "UcIdCodes.PasteExecuted", new StackFrame(0, true).GetFileLineNumber(), ex);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "UcIdCodes.PasteExecuted", new StackFrame(0, true).GetFileLineNumber(), ex);
                    }

                    start++;
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "UcIdCodes.PasteExecuted", new StackFrame(0, true).GetFileLineNumber(), ex);
            }
            finally
            {
                MouseManager.SetCursor(false);
            }
        }

        /// <summary>
        /// Can Paste Clipboard Data
        /// </summary>
#pragma warning disable IDE1006 // Naming Styles
        private void CanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            // Paste is offered for a cell, record or field selection, but PasteExecuted writes
            // values only when cells are selected.
            e.CanExecute = (((XamDataGrid)sender).SelectedItems.Cells.Count > 0) || (((XamDataGrid)sender).SelectedItems.Records.Count > 0) || (((XamDataGrid)sender).SelectedItems.Fields.Count > 0);
        }

        #endregion

        #region IdList
        /// <summary>
        /// Expand records and set up the value editor for each id code type.
        /// </summary>
#pragma warning disable IDE1006 // Naming Styles
        private void IdListInitializeRecord(object sender, InitializeRecordEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            // Group-by rows are expanded so their id codes are visible without a click.
            if (e.Record is GroupByRecord record)
            {
                record.IsExpanded = true;
            }
            // Ensure editors set up
            if (e.Record is DataRecord dr)
            {
                dr.IsExpanded = true;
                // An existing EditorStyle means the editor for this record was already built, so
                // each record is set up only once.
                if (dr.Cells["EditValue"].EditorStyle != null)
                {
                    return;
                }
                var idCode = dr.DataItem as ViewModels.CaseIdCodeEntryCl;
                if (idCode == null)
                {
                    return;
                }
                // Programmatically create editors
                Style style = null;
                Binding binding = null;
                // The editor is chosen by the row's DataType. A type outside these three cases
                // leaves style null, so no editor is set, and a later InitializeRecord tries
                // again.
                switch (idCode.Type)
                {
                    case ViewModels.DataType.String:
                        // A style named in resources is used as the base when one exists;
                        // otherwise the editor type's default style is used.
                        Style baseStyle = TryFindResource("IdCodeTextEditorStyle") as Style;
                        if (baseStyle == null)
                        {
                            baseStyle = (Style)FindResource(typeof(XamTextEditor));
                        }
                        style = new Style(typeof(XamTextEditor)) { BasedOn = baseStyle };
                        if (idCode.IsReadOnly)
                        {
                            style.Setters.Add(new Setter(XamTextEditor.IsReadOnlyProperty, true));
                        }
                        // The path goes through DataItem to reach the row object behind the
                        // record. Read-only rows bind one way, so the editor never writes back.
                        binding = new Binding { Path = new PropertyPath("DataItem.StringValue"), Mode = idCode.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                        dr.Cells["EditValue"].EditAsType = typeof(string);
                        break;
                    case ViewModels.DataType.Double:
                        // Id code 200001 gets its own resource style and is edited as int; every
                        // other numeric code uses the numeric style and is edited as double.
                        Style style1 = (idCode.CorpIdCodeId == 200001)
                            ? TryFindResource("IdCodeCaseIdEditorStyle") as Style
                            : TryFindResource("IdCodeNumericEditorStyle") as Style;
                        if (style1 == null)
                        {
                            style1 = (Style) FindResource(typeof (NumberEditor));
                        }
                        style = new Style(typeof(NumberEditor)) { BasedOn = style1 };
                        if (idCode.IsReadOnly)
                        {
                            style.Setters.Add(new Setter(XamTextEditor.IsReadOnlyProperty, true));
                        }
                        binding = new Binding { Path = new PropertyPath("DataItem.DoubleValue"), Mode = idCode.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                      dr.Cells["EditValue"].EditAsType = (idCode.CorpIdCodeId == 200001) ? typeof(int) :typeof(double);
                        break;
                    case ViewModels.DataType.DateTime:
                        Style baseStyle2 = TryFindResource("IdCodeDateTimeEditorStyle") as Style;
                        if (baseStyle2 == null)
                        {
                            baseStyle2 = (Style)FindResource(typeof(XamDateTimeEditor));
                        }
                        style = new Style(typeof(XamDateTimeEditor)) { BasedOn = baseStyle2 };
                        if (idCode.IsReadOnly)
                        {
                            style.Setters.Add(new Setter(XamTextEditor.IsReadOnlyProperty, true));
                        }
                        // The date binding is two-way even for read-only rows; read-only is
                        // enforced only by the IsReadOnly setter above.
                        binding = new Binding{ Path = new PropertyPath("DataItem.DateValue"), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged};
                        // The mask makes the date editor accept input in the date format.
                        style.Setters.Add(new Setter(XamMaskedEditor.MaskProperty, "{date}"));
                       dr.Cells["EditValue"].EditAsType = typeof(DateTime);
                        break;
                }
                if (style != null)
                {
                    // Setters shared by all three editor types. The binding is applied as the
                    // editor's Value, so edits flow to the row property chosen above.
                    style.Setters.Add(new Setter(ValueEditor.ValueProperty, binding));
                    style.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                    style.Setters.Add(new Setter(HeightProperty, 22.0));
                    // RetainValue keeps invalid text in the editor instead of reverting it when
                    // focus leaves.
                    style.Setters.Add(new Setter(ValueEditor.InvalidValueBehaviorProperty, InvalidValueBehavior.RetainValue));
                    dr.Cells["EditValue"].EditorStyle = style;
                }
            }
        }

        #endregion

        #region Q Menu

        /// <summary>
        /// Expand All Records Handler
        /// </summary>
#pragma warning disable IDE1006 // Naming Styles
        private void ExpandMenuItemClick(object sender, RoutedEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            // Guards against a grid that is not yet created or has no records; collapsing has no
            // such guard.
            if (IdList == null || IdList.Records.Count <= 0)
            {
                return;
            }

            IdList.Records.ExpandAll(true);
        }

        /// <summary>
        /// Collapse All Records Handler
        /// </summary>
#pragma warning disable IDE1006 // Naming Styles
        private void ContractMenuItemClick(object sender, RoutedEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            IdList.Records.CollapseAll(true);
        }

        #endregion

        #endregion

        #region Private

        #region DataGrid

        #region Form & Grid Events

        private void DataGridExecutedCommand(object sender, Infragistics.Windows.Controls.Events.ExecutedCommandEventArgs e)
        {
            var dataGrid = (XamDataGrid) sender;

            // After a Tab move, landing on a read-only field or on the label column repeats the
            // move, so focus lands on an editable value cell.
            if (e.Command == Infragistics.Windows.DataPresenter.DataPresenterCommands.CellNextByTab)
            {
                if (((dataGrid.ActiveCell.Field.Settings.AllowEdit == false)) || (dataGrid.ActiveCell.Field.Name == "CorpIdCodeLabel"))
                {
                    dataGrid.ExecuteCommand(Infragistics.Windows.DataPresenter.DataPresenterCommands.CellNextByTab);
                }
            }
            if (e.Command == Infragistics.Windows.DataPresenter.DataPresenterCommands.CellPreviousByTab)
            {
                if (((dataGrid.ActiveCell.Field.Settings.AllowEdit == false)) || (dataGrid.ActiveCell.Field.Name == "CorpIdCodeLabel"))
                {
                    dataGrid.ExecuteCommand(Infragistics.Windows.DataPresenter.DataPresenterCommands.CellPreviousByTab);
                }
            }
        }

        /// <summary>
        /// Process extended cell operations for Grid.
        /// </summary>
#pragma warning disable IDE1006 // Naming Styles
        private void IdListPreviewKeyDown(object sender, KeyEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            if (!(sender is XamDataGrid dg))
            {
                return;
            }
            var activeCell = dg.ActiveCell;
            if (activeCell == null)
            {
                return;
            }
            // Enter is handled here only while a cell is being edited; otherwise the grid's own
            // Enter handling runs.
            if (e.Key == Key.Return)
            {
                if (activeCell.IsInEditMode)
                {
                    // Shift+Enter moves one row up and plain Enter moves one row down, like a
                    // spreadsheet.
                    if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                    {
                        dg.ExecuteCommand(DataPresenterCommands.CellAbove);
                    }
                    else
                    {
                        dg.ExecuteCommand(DataPresenterCommands.CellBelow);
                    }
                    // Editing restarts in the new cell so values can be typed row after row.
                    dg.ExecuteCommand(DataPresenterCommands.StartEditMode);

                    // Marking the key handled stops the grid from also acting on the Enter.
                    e.Handled = true;
                }
            }
        }

#pragma warning disable IDE1006 // Naming Styles
        private void IdList_OnEditModeEnding(object sender, Infragistics.Windows.DataPresenter.Events.EditModeEndingEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            // Setting the editor value or running the clear command below can end edit mode again;
            // the flag turns that nested call into a no-op.
            if (_cellEnding) return;
            _cellEnding = true;
            try
            {
                // Only a blank entry is special: it clears a row that has a value, and only when
                // the case's clear command exists and allows it.
                if (String.IsNullOrWhiteSpace(e.Editor.Text))
                {
                    var row = e.Cell.Record.DataItem as ViewModels.CaseIdCodeEntryCl;
                    if (row == null || !row.HasValue) return;
                    if (ViewModels.CurrentCaseCl.Instance.ClearIdCodeValueCommand == null ||
                        ViewModels.CurrentCaseCl.Instance.ClearIdCodeValueCommand.CanExecute(row) == false) return;
                    // The editor goes back to its original value so the edit does not commit the
                    // blank text; removing the value is left to the clear command.
                    if (e.Editor.Value != e.Editor.OriginalValue)
                    {
                        e.Editor.Value = e.Editor.OriginalValue;
                    }
                    ViewModels.CurrentCaseCl.Instance.ClearIdCodeValueCommand.Execute(row);
                }
            }
            finally
            {
                // Reset in finally so every early return also releases the guard.
                _cellEnding = false;
            }
        }
        #endregion

        #endregion

        #region Life Cycle

        private void OnIdCodesFormLoaded(object sender, RoutedEventArgs e)
        {
            // Inside a UcEditForm, any positive margin is removed so the grid fills the host form;
            // elsewhere the margin set in XAML stays.
            var parent = PHDWinWPFHelper.TryFindParent<UcEditForm>(this);
            if (parent != null)
            {
                if (Margin.Left > 0 ||
                    Margin.Top > 0 ||
                    Margin.Right > 0 ||
                    Margin.Bottom > 0)
                {
                    Margin = new Thickness(0);
                }
            }
        }

        #endregion

        #endregion

        #region Interface Properties

        ControlTemplate IFormBuilderComponent.Template
        {
            // The interface's Template maps straight to the control's own Template.
            get { return Template; }
            set { Template = value; }
        }
        #endregion
    }
}
