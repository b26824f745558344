/*
 * Code-behind for a dialog control that shows an editable data grid and adds calculated formula
 * columns, a find/replace panel, context-menu commands and export on top of it. The Loaded handler
 * wires everything up: the exporter, the find/replace behavior, the context-menu bindings, a
 * window-level key handler, the formula column list and two property-change listeners on the
 * formula editor. Dispose undoes the same wiring. Each formula column is an unbound calculated
 * field in the grid's first field layout, paired with a (name, label) entry in FormulaColumns. The
 * formula selector, the grid selection and the formula editor keep each other in step. Two boolean
 * guards stop the events these updates raise from feeding back into each other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Infragistics.Controls.Interactions;
using Infragistics.Controls.Interactions.Primitives;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Calculations;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using PRIVARA.Common;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.Core;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.GridEditor;
using Field = Infragistics.Windows.DataPresenter.Field;
using LogCl = PRIVARA.Constants.LogCl;
using Extensions = PRIVARA.Constants.Extensions;

namespace PRIVARA.Controls
{
    public partial class UcGridEditorDialog : UserControl, IDisposableComponent
    {
        /// <summary>
        /// Rebuilt on every Sorted event from the default layout's sorted fields, in their sort
        /// order, and passed to ViewModel.Sort. It is emptied in Dispose.
        /// </summary>
        private readonly List<Tuple<string, ListSortDirection>> _sortColumns = new List<Tuple<string, ListSortDirection>>();
        /// <summary>
        /// Created only when the grid's data source is a DataView with at least one row. Otherwise
        /// it stays null and the export button is disabled.
        /// </summary>
        private DataGridExport _exporter;
        /// <summary>
        /// Set when the replace view opens as part of first showing the search view. The replace
        /// storyboard's completion handler then skips focusing the replace box once, so focus is
        /// left to the find view's completion handler.
        /// </summary>
        private bool _initialShowFindReplace;
        /// <summary>
        /// Re-entrancy guard. While this control is itself changing the formula selector or the
        /// grid selection, it is true, and the selection handlers return early instead of reacting
        /// to their own changes.
        /// </summary>
        private bool _updatingFormulaColumns;
        /// <summary>
        /// True while the selector is being synced from a grid selection. The selector handler then
        /// loads the formula into the editor but does not reselect the column or move focus,
        /// because the user's grid selection already decided that.
        /// </summary>
        private bool _updatingFormulaColumnsDoNotSelectField;

        /// <summary>
        /// Returns null when the DataContext is not a GridEditorDialogViewModel. Several handlers
        /// use it without a null check, so the DataContext must be set before the control loads.
        /// </summary>
        public GridEditorDialogViewModel ViewModel
        {
            get { return DataContext as GridEditorDialogViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Returns 0 before Loaded creates the collection and after Dispose clears it.
        /// OnAddFormulaButtonClick uses this count to number new columns.
        /// </summary>
        private int FormulaCount
        {
            get
            {
                if (FormulaColumns != null)
                    return FormulaColumns.Count;
                return 0;
            }
        }

        /// <summary>
        /// Item1 is the grid field's Name, which is the lookup key in the first field layout. Item2
        /// is the label the selector shows through DisplayMemberPath.
        /// </summary>
        private ObservableCollection<Tuple<string, string>> FormulaColumns { get; set; }

        /// <summary>
        /// Assigned once in the constructor to a command that runs ClearFormula, which empties the
        /// formula of the selected formula column.
        /// </summary>
        public static readonly DependencyProperty ClearSearchCmdProperty =
            DependencyProperty.Register("ClearSearchCmd", typeof(ICommand), typeof(UcGridEditorDialog), new PropertyMetadata(null));

        public ICommand ClearSearchCmd
        {
            get { return (ICommand)GetValue(ClearSearchCmdProperty); }
            set { SetValue(ClearSearchCmdProperty, value); }
        }

        /// <summary>
        /// True whenever the formula editor holds non-whitespace text;
        /// UpdateFormulaClearButtonVisibility keeps it current.
        /// </summary>
        public static readonly DependencyProperty InSearchModeProperty =
            DependencyProperty.Register("InSearchMode", typeof(bool), typeof(UcGridEditorDialog), new PropertyMetadata(false));

        public bool InSearchMode
        {
            get { return (bool)GetValue(InSearchModeProperty); }
            set { SetValue(InSearchModeProperty, value); }
        }

        public UcGridEditorDialog()
        {
            // The command is assigned before InitializeComponent, so it already exists when the
            // markup's elements are created.
            ClearSearchCmd = new DelegateCommand(new Action(ClearFormula));

            InitializeComponent();
        }

        ~UcGridEditorDialog()
        {
        }

        #region Event Handlers

        private void OnGridEditorDialogLoaded(object sender, RoutedEventArgs e)
        {
            // Export and adding formulas both require a DataView with rows. An empty view or any
            // other kind of source disables both buttons, and _exporter then stays null.
            var dataView = GridEditorDataGrid.DataSource as DataView;
            if (dataView != null && dataView.Count > 0)
                _exporter = new DataGridExport(GridEditorDataGrid);
            else
            {
                AddFormulaButton.IsEnabled = false;
                ExcelExportButton.IsEnabled = false;
            }

            FindReplaceBehavior.DataGrid = GridEditorDataGrid;

            InitializeContextualMenuItems();

            // The key handler is attached to the hosting dialog window, so Ctrl+F and Ctrl+H are
            // seen in the preview (tunnelling) phase before child controls handle them. Dispose
            // detaches it again.
            var window = PHDWinWPFHelper.TryFindParent<DialogWindow>(this);
            if (window != null) window.PreviewKeyDown += OnGridEditorDialogWindowPreviewKeyDown;

            // Without any grid columns, the whole control is disabled.
            if (!ViewModel.GridColumnsList.Any())
                this.IsEnabled = false;

            // The collection is created here rather than in the constructor. Until Loaded runs,
            // the selector handlers fail their null check and return, and FormulaCount reports 0.
            FormulaColumns = new ObservableCollection<Tuple<string, string>>();
            FormulaSelector.ItemsSource = FormulaColumns;
            FormulaSelector.DisplayMemberPath = "Item2";

            // Pointing the editor's DataContext at this control lets bindings inside the editor
            // resolve against this control's properties, such as ClearSearchCmd and InSearchMode.
            FormulaEditor.DataContext = this;

            // AddValueChanged listens for changes of one dependency property on one specific
            // instance. The descriptor keeps a reference to the handler until RemoveValueChanged
            // is called, which Dispose does for both subscriptions.
            var descriptor = DependencyPropertyDescriptor.FromProperty(FormulaEditorBase.HasSyntaxErrorProperty, typeof (FormulaEditorBase));
            if (descriptor != null)
                descriptor.AddValueChanged(FormulaEditor, OnFormulaHasErrorChanged);

            descriptor = DependencyPropertyDescriptor.FromProperty(FormulaEditorBase.FormulaProperty, typeof (FormulaEditorBase));
            if (descriptor != null)
                descriptor.AddValueChanged(FormulaEditor, OnFormulaTextPropertyChanged);
        }

        /// <summary>
        /// Reverses the Loaded wiring: window key handler, exporter, find/replace, context-menu
        /// bindings and formula listeners. It also clears the view model.
        /// </summary>
        public void Dispose()
        {
            var window = PHDWinWPFHelper.GetVisualParent<DialogWindow>(this);
            if (window != null)
            {
                window.PreviewKeyDown -= OnGridEditorDialogWindowPreviewKeyDown;
            }

            DialogWindow.DetachBehaviors(GridEditorDataGrid);
            DialogWindow.RemoveCustomCellValuePresenterStyles(GridEditorDataGrid);

            // The exporter is null when the grid had no rows at load.
            if (_exporter != null)
            {
                _exporter.Dispose();
                _exporter = null;
            }

            _sortColumns.Clear();

            // The find/replace behavior is detached from the grid before its drop-down is
            // disposed.
            FindReplaceBehavior.DataGrid = null;
            FindReplaceDropDown.Dispose();

            DeinitializeContextualMenuItems();

            if (ViewModel != null)
            {
                ViewModel.Clear();
            }

            // The formula cleanup runs only if Loaded created the collection. The selector's
            // ItemsSource is detached before the list is emptied and nulled, so the selector does
            // not react to the removals. Afterwards FormulaCount returns 0 and the selector guards
            // return early.
            if (FormulaColumns != null)
            {
                FormulaEditor.Target = null;
                FormulaSelector.ItemsSource = null;
                FormulaColumns.Clear();
                FormulaColumns = null;
                FormulaEditor.DataContext = null;

                var descriptor = DependencyPropertyDescriptor.FromProperty(FormulaEditorBase.HasSyntaxErrorProperty, typeof(FormulaEditorBase));

                if (descriptor != null)
                {
                    descriptor.RemoveValueChanged(FormulaEditor, OnFormulaHasErrorChanged);
                }

                descriptor = DependencyPropertyDescriptor.FromProperty(FormulaEditorBase.FormulaProperty, typeof(FormulaEditorBase));

                if (descriptor != null)
                {
                    descriptor.RemoveValueChanged(FormulaEditor, OnFormulaTextPropertyChanged);
                }
            }
        }

        /// <summary>
        /// Binds the clipboard items to EditingBehavior: the menu items take it as their
        /// DataContext, and the key bindings take its commands. Row and cell insert/delete items
        /// take the view model as their DataContext and the grid as their CommandParameter, so the
        /// view-model commands act on this grid. DeinitializeContextualMenuItems must mirror every
        /// assignment made here.
        /// </summary>
        private void InitializeContextualMenuItems()
        {
            CutMenuItem.DataContext = EditingBehavior;
            CutKeyBinding.Command = EditingBehavior.CutCommand;

            CopyMenuItem.DataContext = EditingBehavior;
            CopyKeyBinding.Command = EditingBehavior.CopyCommand;

            PasteMenuItem.DataContext = EditingBehavior;
            PasteKeyBinding.Command = EditingBehavior.PasteCommand;

            SelectAllMenuItem.DataContext = EditingBehavior;
            SelectAllButton.DataContext = EditingBehavior;
            SelectAllKeyBinding.Command = EditingBehavior.SelectAllCommand;

            InsertCopiedCellsAboveMenuItem.DataContext = ViewModel;
            InsertCopiedCellsAboveMenuItem.CommandParameter = GridEditorDataGrid;

            InsertCopiedCellsBelowMenuItem.DataContext = ViewModel;
            InsertCopiedCellsBelowMenuItem.CommandParameter = GridEditorDataGrid;

            InsertRowAboveMenu.CommandParameter = GridEditorDataGrid;
            InsertRowAboveMenu.DataContext = ViewModel;

            InsertRowBelowKeyMenu.DataContext = ViewModel;
            InsertRowBelowKeyMenu.CommandParameter = GridEditorDataGrid;

            DeleteRowMenuItem.DataContext = ViewModel;
            DeleteRowMenuItem.CommandParameter = GridEditorDataGrid;

            DeleteCellsMenuItem.DataContext = ViewModel;
            DeleteCellsMenuItem.CommandParameter = GridEditorDataGrid;

            DeleteActiveSelectionMenuItem.DataContext = ViewModel;
            DeleteActiveSelectionMenuItem.CommandParameter = GridEditorDataGrid;

            InsertCopiedCellsAboveKeyBinding.CommandParameter = GridEditorDataGrid;
            InsertCopiedCellsBelowKeyBinding.CommandParameter = GridEditorDataGrid;
            InsertRowAboveKeyBinding.CommandParameter = GridEditorDataGrid;
            InsertRowBelowKeyBinding.CommandParameter = GridEditorDataGrid;

            Separator1.DataContext = ViewModel;
            Separator2.DataContext = ViewModel;
            Separator3.DataContext = ViewModel;
        }

        /// <summary>
        /// Sets every DataContext, Command and CommandParameter assigned in
        /// InitializeContextualMenuItems back to null.
        /// </summary>
        private void DeinitializeContextualMenuItems()
        {
            CutMenuItem.DataContext = null;
            CutKeyBinding.Command = null;

            CopyMenuItem.DataContext = null;
            CopyKeyBinding.Command = null;

            PasteMenuItem.DataContext = null;
            PasteKeyBinding.Command = null;

            SelectAllMenuItem.DataContext = null;
            SelectAllButton.DataContext = null;
            SelectAllKeyBinding.Command = null;

            InsertCopiedCellsAboveMenuItem.DataContext = null;
            InsertCopiedCellsAboveMenuItem.CommandParameter = null;

            InsertCopiedCellsBelowMenuItem.DataContext = null;
            InsertCopiedCellsBelowMenuItem.CommandParameter = null;

            InsertRowAboveMenu.DataContext = null;
            InsertRowAboveMenu.CommandParameter = null;

            InsertRowBelowKeyMenu.DataContext = null;
            InsertRowBelowKeyMenu.CommandParameter = null;

            DeleteRowMenuItem.DataContext = null;
            DeleteRowMenuItem.CommandParameter = null;

            DeleteCellsMenuItem.DataContext = null;
            DeleteCellsMenuItem.CommandParameter = null;

            DeleteActiveSelectionMenuItem.DataContext = null;
            DeleteActiveSelectionMenuItem.CommandParameter = null;

            InsertCopiedCellsAboveKeyBinding.CommandParameter = null;
            InsertCopiedCellsBelowKeyBinding.CommandParameter = null;
            InsertRowAboveKeyBinding.CommandParameter = null;
            InsertRowBelowKeyBinding.CommandParameter = null;

            Separator1.DataContext = null;
            Separator2.DataContext = null;
            Separator3.DataContext = null;
        }

        /// <summary>
        /// Runs on every formula text change. Cells are blanked only when the editor's target is a
        /// field whose stored formula is null or empty. For example, after ClearFormula sets the
        /// formula to "", every data record's cell in that column is set to string.Empty.
        /// </summary>
        private void ClearFormulaColumn()
        {
            Field fieldToClear = FormulaEditor.Target as Field;

            if (fieldToClear != null && fieldToClear.CalculationSettings != null && String.IsNullOrEmpty(fieldToClear.CalculationSettings.Formula))
            {
                SetCellToNullForFieldWithNoFormula(fieldToClear);
            }
        }

        private void SetCellToNullForFieldWithNoFormula(Field field)
        {
            // Only DataRecord entries are visited, so other record kinds in the grid's records
            // collection are skipped. A failure on one cell is logged at Info level and the loop
            // moves on to the next record.
            foreach (DataRecord record in GridEditorDataGrid.Records.OfType<DataRecord>())
            {
                try
                {
                    record.Cells[field.Name].Value = string.Empty;
                }
                catch (Exception ex)
                {
                    LogCl.Instance.GuiLogMsg(Constants.Extensions.ExceptionInfo(ex, true), false, Constants.LogSubsysEnum.GUI, Constants.LogLevelEnum.Info);
                }
            }
        }

        private void OnAddFormulaButtonClick(object sender, RoutedEventArgs e)
        {
            ShowFormulaEditorButton.Visibility = Visibility.Visible;

            // The name is numbered from zero and the label from one. With two formula columns
            // already present, the new field's name ends in 2 and its label ends in " 3". The
            // label is also the calculation ReferenceId, so formulas that refer to this column use
            // the label.
            string name = UIResources.GridEditorFormulaString + FormulaCount;
            string label = string.Format("{0} {1}", UIResources.GridEditorFormulaString, FormulaCount + 1);

            // The new column starts with whatever formula the editor currently holds, or an empty
            // formula if it holds null. Its result is treated as a double.
            var calcSettings = new FieldCalculationSettings
            {
                Formula = FormulaEditor.Formula ?? string.Empty,
                TreatAsType = typeof(double),
                ReferenceId = label
            };

            // An unbound, read-only double column. Clicking its header does nothing, and it cannot
            // be edited in place; its values come only from the calculation settings.
            var field = new Field
            {
                Label = label,
                Name = name,
                Tag = UIResources.GridEditorFormulaString,
                CalculationSettings = calcSettings,
                IsReadOnly = true,
                ToolTip = UIResources.GridEditorAddRefColumnHeaderToolTip,
                Width = FieldLength.Auto,
                BindingType = BindingType.Unbound,
                DataType = typeof(double),
                EditAsType = typeof(double),
                Settings =
                {
                    AllowEdit = false,
                    LabelClickAction = LabelClickAction.Nothing,
                    LabelTextAlignment = TextAlignment.Center
                }
            };

            // A NumberEditor style is always created. It is based on FormulaNumberEditorStyle when
            // the grid's resource lookup finds that style, and otherwise it stays an empty style.
            var editorStyle = new Style { TargetType = typeof(NumberEditor) };
            Style baseEditorStyle = null;

            baseEditorStyle = GridEditorDataGrid.TryFindResource("FormulaNumberEditorStyle") as Style;

            if (baseEditorStyle != null)
                editorStyle.BasedOn = baseEditorStyle;

            field.Settings.EditorStyle = editorStyle;

            // Formula fields are always added to the first field layout, and every lookup by name
            // in this control searches that same layout.
            GridEditorDataGrid.FieldLayouts[0].Fields.Add(field);
            // The guard hides the collection change and the view switch from the selector handler.
            // Setting SelectedIndex afterwards, with the guard cleared, runs the full selection
            // path: the editor targets the new field, the column is selected, and the formula box
            // gets focus.
            _updatingFormulaColumns = true;
            FormulaColumns.Add(new Tuple<string, string>(name, label));
            ShowFormulaEditorView();
            _updatingFormulaColumns = false;

            FormulaSelector.SelectedIndex = FormulaColumns.Count - 1;
        }

        /// <summary>
        /// If the search view is showing, one storyboard closes it and shows the formula editor. If
        /// neither view is showing, a plain show storyboard runs. If the editor is already visible,
        /// nothing happens. A storyboard missing from the resources is skipped silently.
        /// </summary>
        private void ShowFormulaEditorView()
        {
            if (SearchView.IsVisible)
            {
                var storyboard = TryFindResource("ShowFormulaEditorCloseSearchViewStoryboard") as Storyboard;
                if (storyboard != null)
                {
                    storyboard.Begin();
                }
            }
            else if (!FormulaEditorView.IsVisible)
            {
                var storyboard = TryFindResource("ShowFormulaEditorStoryboard") as Storyboard;
                if (storyboard != null)
                {
                    storyboard.Begin();
                }
            }
        }

        private void OnFormulaSelectorSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An index of -1, such as after the list is cleared, or an index outside the list ends
            // the handler here.
            if (_updatingFormulaColumns || FormulaSelector.SelectedIndex < 0 || FormulaColumns == null || FormulaSelector.SelectedIndex >= FormulaColumns.Count)
            {
                return;
            }

            _updatingFormulaColumns = true;
            var selectedFormulaColumn = FormulaColumns[FormulaSelector.SelectedIndex];
            var formulaField = GridEditorDataGrid.FieldLayouts[0].Fields.FirstOrDefault(f => f.Name == selectedFormulaColumn.Item1);

            if (formulaField == null)
            {
                return;
            }

            string editorFormula = formulaField.CalculationSettings.Formula ?? string.Empty;

            FormulaEditor.Target = formulaField;
            // The field's formula is normalized from null to "", and the same value is shown in
            // the editor. Setting the editor's formula raises OnFormulaTextPropertyChanged, which
            // blanks the column's cells when the formula is empty.
            FormulaEditor.Formula = formulaField.CalculationSettings.Formula = editorFormula;
            FormulaEditor.IsEnabled = true;
            UpdateFormulaToolTip();

            // Runs only for selections made in the selector itself. The column is made visible,
            // then it is selected and the formula box focused. That step is queued on the
            // dispatcher rather than run inline, so it happens after this handler returns;
            // SelectFieldColumn sets its own guard.
            if (!_updatingFormulaColumnsDoNotSelectField)
            {
                if (formulaField.VisibilityResolved != Visibility.Visible)
                {
                    formulaField.Visibility = Visibility.Visible;
                }

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        SelectFieldColumn(formulaField);
                        FocusFormulaBox();
                    }
                    catch (Exception ex)
                    {
                        LogCl.Instance.GuiLogError(ex, true, Constants.LogSubsysEnum.GUI, Constants.LogLevelEnum.Info);
                    }
                }), DispatcherPriority.Render, null);
            }

            _updatingFormulaColumns = false;
        }

        /// <summary>
        /// The editor's text box can only take focus while the editor view is visible. That is why
        /// this runs both after a selection and when the show storyboard completes. Selecting all
        /// the text lets typing replace the formula.
        /// </summary>
        private void FocusFormulaBox()
        {
            if (FormulaEditorView.IsVisible)
            {
                var editBox = PHDWinWPFHelper.FindVisualChild<TextBoxBase>(FormulaEditor);

                if (editBox != null)
                {
                    editBox.Focus();
                    editBox.SelectAll();
                }
            }
        }

        /// <summary>
        /// Applies the same range checks as the selector handler, then empties the formula on both
        /// the field and the editor. The editor change in turn blanks the column's cells through
        /// ClearFormulaColumn.
        /// </summary>
        private void ClearFormula()
        {
            if (FormulaSelector.SelectedIndex < 0 || FormulaColumns == null || FormulaSelector.SelectedIndex >= FormulaColumns.Count)
                return;

            var selectedFormulaColumn = FormulaColumns[FormulaSelector.SelectedIndex];
            var formulaField = GridEditorDataGrid.FieldLayouts[0].Fields.FirstOrDefault(f => f.Name == selectedFormulaColumn.Item1);

            if (formulaField == null)
                return;

            FormulaEditor.Formula = formulaField.CalculationSettings.Formula = string.Empty;
        }

        private void UpdateFormulaToolTip()
        {
            if (FormulaSelector.SelectedIndex < 0 || FormulaColumns == null || FormulaSelector.SelectedIndex >= FormulaColumns.Count)
            {
                FormulaEditor.ToolTip = null;
                return;
            }

            // For a selected column labeled "Formula 2", the tooltip is the description text
            // followed by 'Formula 2'. On a syntax error, a blank line and the syntax error
            // message are appended.
            string formulaToolTip = string.Format("{0} '{1}'", UIResources.GridEditorFormulaDescription, FormulaColumns[FormulaSelector.SelectedIndex].Item2);

            if (FormulaEditor.HasSyntaxError)
            {
                formulaToolTip += string.Format("{0}{0}{1} {2}", Environment.NewLine, UIResources.GridEditorFormulaSyntaxError, FormulaEditor.SyntaxError);
            }

            FormulaEditor.ToolTip = formulaToolTip;
        }

        private void OnFormulaHasErrorChanged(object d, EventArgs e)
        {
            UpdateFormulaToolTip();
        }

        private void OnFormulaTextPropertyChanged(object d, EventArgs e)
        {
            UpdateFormulaClearButtonVisibility();
            ClearFormulaColumn();
        }

        private void UpdateFormulaClearButtonVisibility()
        {
            // A formula of only spaces counts as empty here and sets the property to false.
            InSearchMode = !String.IsNullOrWhiteSpace(FormulaEditor.Formula);
        }

        private void OnShowFormulaEditorStoryboardCompleted(object sender, EventArgs e)
        {
            FocusFormulaBox();
        }

        /// <summary>
        /// Clears all cell, field and record selection and the active cell. Then, among the formula
        /// columns, it marks only the target field as selected. A formula name that fails to
        /// resolve is logged and skipped. Finally it scrolls the target column into view through
        /// its cell in the first data record. The guard stops the selection change this causes from
        /// re-entering SelectFormulaColumn.
        /// </summary>
        private void SelectFieldColumn(Field fieldToSelect)
        {
            _updatingFormulaColumns = true;

            GridEditorDataGrid.SelectedItems.Cells.Clear();
            GridEditorDataGrid.SelectedItems.Fields.Clear();
            GridEditorDataGrid.SelectedItems.Records.Clear();
            GridEditorDataGrid.ActiveCell = null;

            foreach (var formulaColumn in FormulaColumns)
            {
                try
                {
                    Field formulaField = GridEditorDataGrid.FieldLayouts[0].Fields[formulaColumn.Item1];

                    if (formulaField != null)
                    {
                        formulaField.IsSelected = formulaField == fieldToSelect;
                    }
                }
                catch (Exception ex)
                {
                    LogCl.Instance.GuiLogError(ex, true, Constants.LogSubsysEnum.GUI, Constants.LogLevelEnum.Info);
                }
            }

            var firstRecord = GridEditorDataGrid.Records.FirstOrDefault(r => r is DataRecord) as DataRecord;

            if (firstRecord != null)
            {
                Cell fieldCell = firstRecord.Cells.FirstOrDefault(c => c.Field == fieldToSelect);

                if (fieldCell != null)
                {
                    GridEditorDataGrid.BringCellIntoView(fieldCell);
                }
            }

            _updatingFormulaColumns = false;
        }

        private void OnExportButtonClick(object sender, RoutedEventArgs e)
        {
            // The button that calls this is disabled when _exporter was not created at load. The
            // export title is the dialog's right title followed by " Export".
            _exporter.Export(ViewModel.DialogRightTitle + " Export");
        }

        private void OnDataGridSelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            bool isInEditMode = false;
            int numSelectedRecords = GridEditorDataGrid.SelectedItems.Records.Count;
            int numSelectedCells = GridEditorDataGrid.SelectedItems.Cells.Count;

            // When no cells are selected but a cell is active, the active cell counts as one
            // selected cell, and its edit mode is reported.
            if (numSelectedCells == 0 && GridEditorDataGrid.ActiveCell != null)
            {
                numSelectedCells = 1;
                isInEditMode = GridEditorDataGrid.ActiveCell.IsInEditMode;
            }

            if (numSelectedRecords == 0 && numSelectedCells > 0)
            {
                // When every selected record has all of its visible cells selected, count those records as selected.
                int numCellsPerRecord = -1;
                var recordToNumCells = new Dictionary<int, int>();

                foreach (Cell selectedCell in GridEditorDataGrid.SelectedItems.Cells)
                {
                    if (numCellsPerRecord == -1)
                    {
                        // The visible-cell count is taken from the first selected cell's record
                        // and used as the full-row width for every record. For example, with 5
                        // visible columns, selecting all 5 cells in each of two rows gives {row:
                        // 5, row: 5} and counts as 2 records. If one of those rows had only 4
                        // cells selected, the record count would stay 0.
                        numCellsPerRecord = selectedCell.Record.Cells.Count(c => c.Field.VisibilityResolved == Visibility.Visible);
                    }

                    if (recordToNumCells.ContainsKey(selectedCell.Record.Index))
                    {
                        recordToNumCells[selectedCell.Record.Index]++;
                    }
                    else
                    {
                        recordToNumCells.Add(selectedCell.Record.Index, 1);
                    }
                }

                bool allCellsHaveEqualCounts = true;

                foreach (int recordIndex in recordToNumCells.Keys)
                {
                    if (recordToNumCells[recordIndex] != numCellsPerRecord)
                    {
                        allCellsHaveEqualCounts = false;
                        break;
                    }
                }

                if (allCellsHaveEqualCounts)
                {
                    numSelectedRecords = recordToNumCells.Keys.Count;
                }
            }

            // With nothing selected at all, an active record still counts as one selected record.
            if (numSelectedRecords == 0 && numSelectedCells == 0 && GridEditorDataGrid.ActiveRecord != null)
            {
                numSelectedRecords = 1;
            }

            // The view model receives the grid's actual selected records, while the counts passed
            // next may include rows promoted from full-row cell selections.
            ViewModel.PresenterSelectedRecords = GridEditorDataGrid.SelectedItems.Records;
            ViewModel.UpdateSelectionString(numSelectedRecords, numSelectedCells, isInEditMode);

            Field cellField = null;
            int numSelectedFields = GridEditorDataGrid.SelectedItems.Fields.Count;

            // Picks the field used to sync the formula selector. That is the first selected cell's
            // field (or the active cell's field), unless several selected cells span different
            // fields, in which case none is picked. With no cells, a single selected field is
            // used. SelectFormulaColumn then ignores any field that is not a formula column.
            if (numSelectedCells > 0)
            {
                Cell cell = GridEditorDataGrid.SelectedItems.Cells.Count > 0 ? GridEditorDataGrid.SelectedItems.Cells[0] : GridEditorDataGrid.ActiveCell;

                if (cell != null)
                {
                    cellField = cell.Field;

                    if (cellField != null && !String.IsNullOrEmpty(cellField.Name) && numSelectedCells > 1
                        && GridEditorDataGrid.SelectedItems.Cells.OfType<Cell>().Any(otherCell => otherCell.Field.Name != cellField.Name))
                    {
                        cellField = null;
                    }
                }
            }
            else if (numSelectedFields == 1)
            {
                cellField = GridEditorDataGrid.SelectedItems.Fields[0];
            }

            SelectFormulaColumn(cellField);
        }

        private void OnGridEditorDataGridSorted(object sender, SortedEventArgs e)
        {
            if (ViewModel == null)
                return;

            // Returns before touching the sort list when there is no view model. Otherwise the
            // list is rebuilt in full from the layout on each sort, so the view model always
            // receives the complete set of sort columns and not just the one that changed.
            _sortColumns.Clear();

            if (GridEditorDataGrid.DefaultFieldLayout != null && GridEditorDataGrid.DefaultFieldLayout.SortedFields != null)
            {
                foreach (FieldSortDescription description in GridEditorDataGrid.DefaultFieldLayout.SortedFields)
                {
                    _sortColumns.Add(new Tuple<string, ListSortDirection>(description.FieldName, description.Direction));
                }
            }

            ViewModel.Sort(_sortColumns);

            // A sort on a formula column also switches the selector to that column. The column is
            // then selected in the grid, which for a non-formula field just clears the selection
            // and scrolls the field into view.
            SelectFormulaColumn(e.Field);

            SelectFieldColumn(e.Field);
        }

        private void SelectFormulaColumn(Field field)
        {
            // Returns for any field that is not a named formula column with calculation settings.
            // The flag set below makes the resulting selector change load the formula without
            // reselecting the column, because the selection already came from the grid.
            if (_updatingFormulaColumns || field == null || String.IsNullOrEmpty(field.Name) || FormulaColumns.All(c => c.Item1 != field.Name) || field.CalculationSettings == null)
            {
                return;
            }

            _updatingFormulaColumnsDoNotSelectField = true;
            SelectFormulaColumn(field.Name);
            _updatingFormulaColumnsDoNotSelectField = false;
        }

        private void SelectFormulaColumn(string formulaName)
        {
            if (_updatingFormulaColumns)
            {
                return;
            }

            // Sets SelectedIndex to the first entry whose name matches. If that index is already
            // selected, the selector raises no SelectionChanged event and the editor is left as it
            // is.
            if (!String.IsNullOrEmpty(formulaName))
            {
                for (int i = 0; i < FormulaColumns.Count; i++)
                {
                    if (FormulaColumns[i].Item1 == formulaName)
                    {
                        FormulaSelector.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The field is resolved from a cell presenter or, failing that, a column header label
        /// above the click. Double-clicking a formula column's cell or header opens the editor view
        /// and then the full formula editor dialog. Dispatcher.Invoke on the UI thread runs the
        /// call at once.
        /// </summary>
        private void OnGridEditorDataGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var originalSource = e.OriginalSource as Visual;
            if (originalSource == null)
                return;

            Field cellField = null;
            var cellValuePresenter = PHDWinWPFHelper.TryFindParent<CellValuePresenter>(originalSource);

            if (cellValuePresenter == null)
            {
                var labelPresenter = PHDWinWPFHelper.TryFindParent<LabelPresenter>(originalSource);

                if (labelPresenter != null)
                {
                    cellField = labelPresenter.Field;
                }
            }
            else
            {
                cellField = cellValuePresenter.Field;
            }

            if (cellField != null && !String.IsNullOrEmpty(cellField.Name) && FormulaColumns.Any(c => c.Item1 == cellField.Name) && cellField.CalculationSettings != null)
            {
                ShowFormulaEditorView();
                Dispatcher.Invoke(new Action(() => FormulaEditor.DisplayFormulaEditorDialog()));
            }
        }

        private void OnDataGridRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var presenter = sender as DataRecordPresenter;
            if (presenter == null)
                return;

            bool selectRowOnly = false;
            // The selected cells and the active cell are collected as (record index, field index)
            // pairs. If none of them is in the clicked row, or the click landed on a cell outside
            // them, only the clicked row is selected. For example, with cells (3,1) and (3,2)
            // selected, right-clicking (3,2) keeps the selection, while right-clicking (3,4) or
            // any cell in row 5 selects that row alone.
            if (GridEditorDataGrid.SelectedItems.Cells.Count > 0 || GridEditorDataGrid.ActiveCell != null)
            {
                var cellLocations = GridEditorDataGrid.SelectedItems.Cells.Cast<Cell>().Select(c => new Tuple<int, int>(c.Record.Index, c.Field.Index)).ToList();

                if (GridEditorDataGrid.ActiveCell != null)
                {
                    Cell activeCell = GridEditorDataGrid.ActiveCell;
                    if (!cellLocations.Any(a => a.Item1 == activeCell.Record.Index && a.Item2 == activeCell.Field.Index))
                    {
                        cellLocations.Add(new Tuple<int, int>(activeCell.Record.Index, activeCell.Field.Index));
                    }
                }

                if (cellLocations.All(c => c.Item1 != presenter.Record.Index))
                {
                    selectRowOnly = true;
                }
                else
                {
                    var originalSource = e.OriginalSource as Visual;
                    if (originalSource != null)
                    {
                        var cp = PHDWinWPFHelper.GetVisualParent<CellValuePresenter>(originalSource);
                        if (cp != null && !cellLocations.Any(c => c.Item1 == cp.Record.Index && c.Item2 == cp.Field.Index))
                        {
                            selectRowOnly = true;
                        }
                    }
                }
            }
            else
            {
                // Select the whole row.
                selectRowOnly = true;
            }

            if (selectRowOnly)
            {
                // An already selected row keeps the rest of the current selection.
                if (!presenter.Record.IsSelected)
                {
                    GridEditorDataGrid.SelectedItems.Cells.Clear();
                    GridEditorDataGrid.SelectedItems.Records.Clear();
                    presenter.Record.IsSelected = true;
                }
            }
            else
            {
                if (GridEditorDataGrid.ActiveCell != null && GridEditorDataGrid.ActiveCell.IsInEditMode)
                {
                    // Active cell is in edit mode, don't change active record.
                    return;
                }
            }

            GridEditorDataGrid.ActiveRecord = presenter.Record;
        }

        private void OnFormulaEditorDialogOpening(object sender, FormulaEditorDialogDisplayingEventArgs e)
        {
            // The indexer returns null for a missing key, so the dictionary is merged only when
            // this control defines FormulaEditorDialogStyle. A failure to load the dictionary is
            // logged, and the dialog still opens.
            if (this.Resources["FormulaEditorDialogStyle"] is Style)
            {
                try
                {
                    var styleDictionaryUri = new Uri("/PRIVARA.Controls;component/Assets/GridEditorFormulaEditorResouces.xaml", UriKind.Relative);
                    var styleDictionary = new ResourceDictionary { Source = styleDictionaryUri };
                    e.Dialog.Resources.MergedDictionaries.Add(styleDictionary);
                }
                catch (Exception ex)
                {
                    LogCl.Instance.GuiLogError(ex, true, Constants.LogSubsysEnum.GUI, Constants.LogLevelEnum.Info);
                }
            }

            e.Dialog.Loaded += OnFormulaEditorDialogLoaded;
        }

        private void OnFormulaEditorDialogLoaded(object sender, RoutedEventArgs e)
        {
            var dialog = sender as FormulaEditorDialog;
            if (dialog == null)
                return;

            // One-shot handler: it unsubscribes first, because OnFormulaEditorDialogOpening
            // subscribes again each time a dialog opens. It walks from the dialog to its
            // ToolWindow and then to the Window, and stops at the first missing link. It then
            // hides the resize grip and enforces a minimum size of 532 by 512.
            dialog.Loaded -= OnFormulaEditorDialogLoaded;

            var toolWindow = dialog.Parent as ToolWindow;
            if (toolWindow == null)
                return;

            var window = toolWindow.Parent as Window;
            if (window == null)
                return;

            var resizeGrip = PHDWinWPFHelper.GetDescendantByName(window, "PART_ResizeGrip");
            if (resizeGrip != null)
            {
                resizeGrip.Visibility = Visibility.Hidden;
            }

            window.MinWidth = 532;
            window.MinHeight = 512;
        }

        private void OnDataGridEditModeStarted(object sender, EditModeStartedEventArgs e)
        {
            // While editing, the status reports 0 records, 1 cell and edit mode.
            ViewModel.UpdateSelectionString(0, 1, true);

            bool isEditable = true;
            // Cut is shown for every editor except a combo editor that is not editable or is
            // disabled.
            var combo = e.Editor as XamComboEditor;
            if (combo != null)
            {
                if (!combo.IsEditable || !combo.IsEnabled)
                {
                    isEditable = false;
                }
            }

            if (isEditable)
            {
                CutMenuItem.Visibility = Visibility.Visible;
            }
        }

        private void OnDataGridEditModeEnding(object sender, EditModeEndedEventArgs e)
        {
            // Once editing ends, the status reports 1 record and 1 cell. When the record is backed
            // by a DataRowView, the view model is told which row and field changed.
            ViewModel.UpdateSelectionString(1, 1, false);

            CutMenuItem.Visibility = Visibility.Collapsed;

            if (e.Cell.Record != null && e.Cell.Record.DataItem is DataRowView)
                ViewModel.OnFieldChanged(((DataRowView)e.Cell.Record.DataItem).Row, e.Cell.Field.Name);
        }

        private void OnDataGridClipboardOperationError(object sender, ClipboardOperationErrorEventArgs e)
        {
            // Any paste error is shown with this fixed message, marked handled, and the paste is
            // reverted.
            e.Message = "Error occurred while pasting data: The data is not in the right format.";
            e.Handled = true;
            e.Action = ClipboardErrorAction.Revert;
        }

        private void OnShowToolbarCloseSearchViewButtonClicked(object sender, RoutedEventArgs e)
        {
            // Closing the search view also unchecks the replace toggle, so the next Ctrl+F shows
            // the find view without replace.
            ToggleReplaceViewButton.IsChecked = false;
        }

        private void OnShowFindReplaceViewButtonClick(object sender, RoutedEventArgs e)
        {
            // The flag is set only when the search view is being opened from hidden. Checking the
            // toggle then shows both views, and focus stays in the find box.
            if (!SearchView.IsVisible)
            {
                _initialShowFindReplace = true;
            }

            // This will show the replace view too.
            ToggleReplaceViewButton.IsChecked = true;
        }

        private void OnFindKeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs Find Next when the command can execute. The key is marked handled even
            // when the command cannot run, so Enter does not travel on to other handlers.
            if (e.Key == Key.Return)
            {
                if (FindReplaceBehavior != null && FindReplaceBehavior.FindNextCommand != null && FindReplaceBehavior.FindNextCommand.CanExecute())
                {
                    FindReplaceBehavior.FindNextCommand.Execute();
                }

                e.Handled = true;
            }
        }

        private void OnReplaceKeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs Replace Next when the command can execute. The key is marked handled
            // either way.
            if (e.Key == Key.Return)
            {
                if (FindReplaceBehavior != null && FindReplaceBehavior.ReplaceNextCommand != null && FindReplaceBehavior.ReplaceNextCommand.CanExecute())
                {
                    FindReplaceBehavior.ReplaceNextCommand.Execute();
                }

                e.Handled = true;
            }
        }

        private void OnGridEditorDialogWindowPreviewKeyDown(object sender, KeyEventArgs e)
        {
            bool isCtrlDown = PHDWinWPFHelper.ControlKeyIsDown;

            // Ctrl+F and Ctrl+H are left alone while the formula editor is visible or focused. If
            // the search view is hidden, its show storyboard runs (or nothing happens if the
            // storyboard is missing), and its completion handler focuses the find box. If the
            // search view is visible, Ctrl+F focuses the find box. Ctrl+H turns on replace,
            // marking the first-show case, or focuses the replace box if replace is already on.
            // The key is never marked handled.
            if ((e.Key == Key.F || e.Key == Key.H) && isCtrlDown)
            {
                if (FormulaEditorView.IsVisible || e.OriginalSource is FormulaEditorTextBox)
                {
                    // Let the Infragistics find/replace do its thing.
                    return;
                }

                bool isReplace = e.Key == Key.H;
                bool initialShow = !SearchView.IsVisible;

                if (initialShow)
                {
                    var storyboard = TryFindResource("ShowFindViewStoryboard") as Storyboard;
                    if (storyboard == null)
                    {
                        return;
                    }

                    storyboard.Begin();
                }
                else if (!isReplace)
                {
                    FocusTextBox(FindTextBox);
                }

                if (isReplace)
                {
                    if (ToggleReplaceViewButton.IsChecked == false)
                    {
                        if (initialShow)
                        {
                            _initialShowFindReplace = true;
                        }

                        ToggleReplaceViewButton.IsChecked = true;
                    }
                    else
                    {
                        FocusTextBox(ReplaceTextBox);
                    }
                }
            }
        }

        private void OnShowFindViewStoryboardCompleted(object sender, EventArgs e)
        {
            FocusTextBox(FindTextBox);
        }

        private void OnShowReplaceViewStoryboardCompleted(object sender, EventArgs e)
        {
            // Skips focusing the replace box once after a first show, and clears the flag so later
            // toggles focus normally.
            if (_initialShowFindReplace)
            {
                _initialShowFindReplace = false;
                return;
            }

            FocusTextBox(ReplaceTextBox);
        }

        /// <summary>
        /// Selecting all the text means typing replaces the previous search or replacement text.
        /// </summary>
        private void FocusTextBox(TextBox textBox)
        {
            textBox.Focus();
            textBox.SelectAll();
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var visual = e.OriginalSource as Visual;
            // A right-click whose source is inside a column header label is marked handled, so no
            // context menu opens there.
            var labelPresenter = PHDWinWPFHelper.GetVisualParent<LabelPresenter>(visual);

            if (labelPresenter != null)
            {
                e.Handled = true;
            }
        }

        #endregion //Event Handlers
    }
}
