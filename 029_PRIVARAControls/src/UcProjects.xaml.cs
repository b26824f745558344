/*
 * Code-behind for a WPF control that shows a projects grid above a cases grid, both bound to the
 * shared ProjectsViewModel singleton. The constructor hooks the singleton's callbacks, a clipboard
 * converter and a local "CaseList_Delete" subscription to this control, and Dispose undoes them.
 * Grid events for delete, edit, value change and selection pass row changes to the view model's
 * validation methods and then call OnSyncSelection. OnSyncSelection decides which link and unlink
 * buttons and menu items are visible from the Linked_to_Project_Start values of the selected
 * cases, or of all cases when none are selected. The _updatingData flag stops the value-change
 * handler from re-entering while the view model writes to rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.Core.Extensions;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.GridEditor;
using PRIVARA.ViewModels.GroupEconomics;
using DataRecord = Infragistics.Windows.DataPresenter.DataRecord;
using Record = Infragistics.Windows.DataPresenter.Record;
using System.Data;
using System.Windows.Threading;

namespace PRIVARA.Controls
{
    public partial class UcProjects : FormBuilderClass
    {
        #region Field Declarations

        /// <summary>
        /// Holds the "CaseList_Delete" subscription; it stays null in design mode and is set back
        /// to null by Dispose.
        /// </summary>
        private localEventCl? _lclEvent = null;

        #endregion //Field Declarations

        #region Constructors

        public UcProjects()
        {
            InitializeComponent();

            // In the designer the constructor stops here, so the singleton, callbacks and event
            // subscription are never touched at design time.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            _lclEvent = new localEventCl();
            // Case deletions raised elsewhere in the application arrive here with a list of case
            // ids and are applied to this control's case rows.
            _lclEvent.addEventItem("CaseList_Delete", new Action<object, PhdEventArgs<string>>(OnCaseListDeleted));

            // The view model is a process-wide singleton, so its two callbacks are pointed at this
            // control's methods; Dispose clears them again so the singleton no longer calls into a
            // disposed control.
            DataContext = ProjectsViewModel.Instance;
            ProjectsViewModel.Instance.InitializeViewModel();
            ProjectsViewModel.Instance.OnCasesChangedAction = OnSyncSelection;
            ProjectsViewModel.Instance.ResetProjectSelectionAction = OnResetProjectSelection;

            // Pasting into the Linked_to_Project_Start column goes through
            // OnPasteLinkToStartDateAction, so a pasted bool runs the same link validation as
            // editing the cell by hand.
            DataGridClipboardHelper.AddCustomCellTypeConverter(CaseGrid, "Linked_to_Project_Start",
                GridEditorDataHelper.CopyCellDataForClipboard, OnPasteLinkToStartDateAction);

            InitializeContextualMenuItems();

            // Trigger sync selection after initial records are loaded.
            this.CaseGrid.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, (DispatcherOperationCallback)(a =>
            {
                OnSyncSelection();
                return null;
            }), null);
        }

        /// <summary>
        /// Each cut, copy, paste and select-all menu item and its keyboard binding share one
        /// EditingBehavior command, so the menu and the shortcut run the same code.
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
            SelectAllKeyBinding.Command = EditingBehavior.SelectAllCommand;
        }

        #endregion //Constructors

        #region Methods

        /// <summary>
        /// Perform final destruction tasks here.
        /// </summary>
        public override void Dispose()
        {
            // Teardown mirrors the constructor: the clipboard converter and the singleton
            // callbacks are removed before the view model is disposed and the DataContext is
            // cleared.
            DataGridClipboardHelper.RemoveCustomCellTypeConverters(CaseGrid);

            ProjectsViewModel.Instance.OnCasesChangedAction = null;
            ProjectsViewModel.Instance.ResetProjectSelectionAction = null;

            DialogWindow.DetachBehaviors(LayoutRoot);
            DialogWindow.DetachBehaviors(CaseGrid);

            ProjectsViewModel.Instance.Dispose();
            DataContext = null;

            // The null check and reset make a second Dispose call skip the event cleanup instead
            // of disposing the subscription twice.
            if (_lclEvent != null)
            {
                _lclEvent.removeEventHandlers();
                _lclEvent.Dispose();
                _lclEvent = null;
            }
        }

        /// <summary>
        /// ea.Data is treated as a list of case ids; for each id, every project case whose CaseId
        /// matches is deleted. With ids [7] and cases 3, 7, 7, both rows with id 7 are deleted and
        /// case 3 is kept. An empty list does nothing.
        /// </summary>
        public void OnCaseListDeleted(object? sender, PhdEventArgs<string> ea)
        {
            foreach (int iDel in (List<int>)ea.Data)
            {
                if (ProjectsViewModel.Instance.ProjectCases.Count > 0)
                {
                    // Walks backwards so that if a deleted row drops out of ProjectCases, the
                    // indexes still to be visited do not shift.
                    for (var i = ProjectsViewModel.Instance.ProjectCases.Count - 1; i >= 0; i--)
                    {
                        if ((int)ProjectsViewModel.Instance.ProjectCases[i].Row["CaseId"] == iDel)
                        {
                            ProjectsViewModel.Instance.ProjectCases[i].Delete();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the selected cases through the projects view model instead of the grid's own prompt.
        /// Non-data records and items not backed by a DataRow are skipped. Nothing happens when no
        /// row qualifies.
        /// </summary>
        private void OnCasesGridOnRecordsDeleting(object? sender, Infragistics.Windows.DataPresenter.Events.RecordsDeletingEventArgs e)
        {
            // Only deletes raised from a XamDataGrid are handled; other sources leave the event
            // untouched.
            XamDataGrid? xaml = e.OriginalSource.As<XamDataGrid>();
            if (xaml is null)
            {
                return;
            }

            List<DataRow> rows = new List<DataRow>();
            List<DataRowView> caseViews = new List<DataRowView>();
            // Turns off the grid's built-in confirmation prompt for this delete.
            e.DisplayPromptMessage = false;
            // Collects only data records whose item is a DataRowView with a DataRow; summary and
            // other non-data records are skipped.
            foreach (Record item in xaml.SelectedItems.Records)
            {
                DataRecord? dataRecord = item.As<DataRecord>();
                if (dataRecord is not null)
                {
                    DataRowView? rowView = dataRecord.DataItem.As<DataRowView>();
                    if (rowView is not null)
                    {
                        DataRow? row = rowView.Row.As<DataRow>();
                        if (row is not null)
                        {
                            rows.Add(row);
                            caseViews.Add(rowView);
                        }
                    }
                }
            }

            if (!rows.Any())
            {
                return;
            }

            // Project-case rows are marked deleted by the projects view model's own case delete.
            foreach (DataRowView caseView in caseViews)
            {
                ProjectsViewModel.Instance.DeleteCaseCommand.Execute(caseView);
            }

            // The resync is queued at DataBind priority so it runs after the view model's
            // deletions have reached the grid, and the link buttons then reflect the remaining
            // cases.
            this.CaseGrid.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, (DispatcherOperationCallback)(a =>
            {
                OnSyncSelection();
                return null;
            }), null);
        }

        /// <summary>
        /// Only a real change to the column whose label is "Start Date", with a non-null value,
        /// counts. It sets the selected row status to Change and moves the project from Clean to
        /// Change; any other project status is left as it is.
        /// </summary>
        private void OnProjectsGridEditModeEnded(object? sender, Infragistics.Windows.DataPresenter.Events.EditModeEndedEventArgs e)
        {
            if (!e.Cell.IsDataChanged)
            {
                return;
            }

            string? Header = e.Cell.Field.Label.ToString();
            if (Header is null)
            {
                return;
            }

            if (Header != "Start Date")
            {
                return;
            }

            if (e.Editor.Value is null)
            {
                return;
            }

            ProjectsViewModel.Instance.SelectedRowStatus = RecordStatus.Change;
            if (ProjectsViewModel.Instance.SelectedProject.Status == RecordStatus.Clean)
            {
                ProjectsViewModel.Instance.SelectedProject.Status = RecordStatus.Change;
            }
        }

        /// <summary>
        /// When the projects grid loads, its first record becomes active and selected, so a project
        /// is current from the start.
        /// </summary>
        private void ProjectsGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (ProjectsGrid.Records.Count > 0)
            {
                ProjectsGrid.Records[0].IsActive = true;
                ProjectsGrid.Records[0].IsSelected = true;
            }

            this.ProjectsGrid.Focus();
        }

        /// <summary>
        /// Pressing Enter while a case cell is being edited moves to the cell below, so a column
        /// can be typed down row by row.
        /// </summary>
        private void OnCaseGridPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var xaml = (XamDataGrid)sender;
            if (xaml.ActiveCell is null)
            {
                return;
            }

            if (e.Key == Key.Return && xaml.ActiveCell.IsInEditMode)
            {
                xaml.ExecuteCommand(DataPresenterCommands.CellBelow);
            }
        }

        /// <summary>
        /// True while this control or the view model is writing case values;
        /// OnCasesGridOnDataValueChanged returns at once while it is set, so a write made during
        /// validation does not start another validation.
        /// </summary>
        private bool _updatingData;
        private void OnCasesGridOnDataValueChanged(object? sender, Infragistics.Windows.DataPresenter.Events.DataValueChangedEventArgs e)
        {
            if (this._updatingData)
            { return; }

            // Ignores changes that lack a record, a field name or any value history.
            if (e.Record is null || e.Field is null || string.IsNullOrEmpty(e.Field.Name) ||
                e.ValueHistory is null || !e.ValueHistory.Any())
            { return; }

            DataRowView? rowView = e.Record.DataItem as DataRowView;
            if (rowView is null)
            { return; }

            try
            {
                this._updatingData = true;

                // Only the first entry of the value history is read, and it is dispatched on the
                // upper-cased field name; fields other than the three below are ignored.
                DataValueInfo valueInfo = e.ValueHistory.First();
                switch (e.Field.Name.ToUpper())
                {
                    case "LINKED_TO_PROJECT_START":
                        // A value that is not a bool, such as an empty or null cell, is skipped
                        // without calling the view model.
                        if (!(valueInfo.Value is bool))
                        { break; }

                        ProjectsViewModel.Instance.ValidateLinkProjectStart(rowView.Row, (bool)valueInfo.Value);
                        // The link flag drives which link or unlink buttons show, so the buttons
                        // are refreshed straight after it changes.
                        this.OnSyncSelection();
                        break;

                    case "CASE ECO START":
                        if (!(valueInfo.Value is DateTime))
                        { break; }

                        ProjectsViewModel.Instance.ValidateEcoStartDate(rowView.Row, (DateTime)valueInfo.Value);
                        break;

                    case "OFFSET FROM PROJECT DATE":
                        // The offset is parsed from the value's text, so 5 and "5" both give 5;
                        // text that is not an integer is skipped.
                        if (valueInfo.Value is not null && int.TryParse(valueInfo.Value.ToString(), out int offset))
                        {
                            ProjectsViewModel.Instance.ValidateCaseStartDateOffset(rowView.Row, offset);
                        }
                        break;
                }
            }
            catch
            {
                return;
            }
            finally
            {
                this._updatingData = false;
            }
        }

        private void OnCasesGridSelectionChanged(object? sender, Infragistics.Windows.DataPresenter.Events.SelectedItemsChangedEventArgs e)
        {
            this.OnSyncSelection();
        }

        private void OnCasesGridEditModeStarting(object? sender, Infragistics.Windows.DataPresenter.Events.EditModeStartingEventArgs e)
        {
            this.OnSyncSelection();
        }

        /// <summary>
        /// A pasted bool is applied through LinkProjectStart. Any value is returned unchanged, so
        /// the grid still writes what was pasted.
        /// </summary>
        private object? OnPasteLinkToStartDateAction(Cell cell, object? newValue)
        {
            if (newValue is bool)
            {
                LinkProjectStart(cell.Record, (bool)newValue);
            }
            return newValue;
        }

        /// <summary>
        /// Returns null when there is no row or the table has no Linked_to_Project_Start column;
        /// otherwise returns the column value cast to bool.
        /// </summary>
        private bool? IsLinkedToProjectStart(DataRowView? data)
        {
            if (data is null)
            {
                return null;
            }

            return IsLinkedToProjectStart(data.Row);
        }

        private bool? IsLinkedToProjectStart(DataRow? data)
        {
            if (data is null)
            {
                return null;
            }

            DataTable? table = data.Table;
            if (!table.Columns.Contains("Linked_to_Project_Start"))
            {
                return null;
            }

            return (bool)data["Linked_to_Project_Start"];
        }

        /// <summary>
        /// Applies a link flag to one case row through the view model, with _updatingData set so
        /// the row write is not validated a second time. The finally block also runs after the
        /// early return for a row that is not a DataRowView, so selection is resynced and the flag
        /// cleared on every path past the null check.
        /// </summary>
        private void LinkProjectStart(DataRecord? record, bool link)
        {
            if (record is null)
            {
                return;
            }

            try
            {
                var rowView = record.DataItem as DataRowView;
                if (rowView is null)
                {
                    return;
                }

                this._updatingData = true;
                ProjectsViewModel.Instance.ValidateLinkProjectStart(rowView.Row, link);
            }
            catch
            {
                return;
            }
            finally
            {
                this.OnSyncSelection();
                this._updatingData = false;
            }
        }

        private void OnLinkAllCases(object sender, RoutedEventArgs e)
        {
            LinkAllCases(true);
        }

        private void OnUnlinkAllCases(object sender, RoutedEventArgs e)
        {
            LinkAllCases(false);
        }

        /// <summary>
        /// Non-data records become null through the as cast and are skipped by LinkProjectStart.
        /// Each row resyncs on its own, and a final resync follows the loop.
        /// </summary>
        private void LinkAllCases(bool link)
        {
            foreach (var record in CaseGrid.Records)
            {
                LinkProjectStart(record as DataRecord, link);
            }

            this.OnSyncSelection();
        }

        private void OnLinkSelectedCases(object sender, RoutedEventArgs e)
        {
            LinkSelectedCases(true);
        }

        private void OnUnlinkSelectedCases(object sender, RoutedEventArgs e)
        {
            LinkSelectedCases(false);
        }

        /// <summary>
        /// Acts on the same set of records that OnSyncSelection treats as selected: selected
        /// records, records of selected cells and the active cell's record.
        /// </summary>
        private void LinkSelectedCases(bool link)
        {
            var records = GetSelectedCaseRecords();
            foreach (var record in records)
            {
                LinkProjectStart(record, link);
            }

            this.OnSyncSelection();
        }

        private void OnSelectAllCases(object sender, RoutedEventArgs e)
        {
            // Only data records are selected; with none, the current selection is left as it is.
            var records = CaseGrid.Records.Where(r => r is DataRecord).ToList();
            if (!records.Any())
            {
                return;
            }

            // Cell and field selections are cleared so that only whole records stay selected, and
            // the active cell moves to the first cell.
            CaseGrid.ExecuteCommand(DataPresenterCommands.CellFirstOverall);
            CaseGrid.SelectedItems.Cells.Clear();
            CaseGrid.SelectedItems.Fields.Clear();
            CaseGrid.SelectedItems.Records.Clear();
            CaseGrid.SelectedItems.Records.AddRange(records.ToArray());
            CaseGrid.Focus();
        }

        private void OnUnselectAllCases(object sender, System.Windows.RoutedEventArgs e)
        {
            // Clears the active record, the active cell and every kind of selection, so
            // OnSyncSelection sees no selection and shows the all-cases buttons.
            CaseGrid.ActiveRecord = null;
            CaseGrid.ActiveCell = null;
            CaseGrid.SelectedItems.Cells.Clear();
            CaseGrid.SelectedItems.Fields.Clear();
            CaseGrid.SelectedItems.Records.Clear();
            CaseGrid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
        }

        /// <summary>
        /// Builds a list of records without duplicates from selected data records, the records of
        /// selected cells and the active cell's record. With rows A and B selected, a cell in B
        /// selected and the active cell in C, the result is A, B, C.
        /// </summary>
        private List<DataRecord> GetSelectedCaseRecords()
        {
            List<DataRecord> records = new List<DataRecord>();
            foreach (var record in CaseGrid.SelectedItems.Records)
            {
                if (!records.Contains(record) && record is DataRecord)
                {
                    records.Add((DataRecord)record);
                }
            }
            foreach (var cell in CaseGrid.SelectedItems.Cells)
            {
                if (!records.Contains(cell.Record))
                {
                    records.Add(cell.Record);
                }
            }
            if (CaseGrid.ActiveCell is not null && !records.Contains(CaseGrid.ActiveCell.Record))
            {
                records.Add(CaseGrid.ActiveCell.Record);
            }

            return records;
        }

        /// <summary>
        /// The view model calls this with a project data item. When the projects grid has a record
        /// for it, that item becomes active and, if not already selected, becomes the only
        /// selection.
        /// </summary>
        private void OnResetProjectSelection(object dataItem)
        {
            if (dataItem is null)
            {
                return;
            }

            DataRecord? record = ProjectsGrid.GetRecordFromDataItem(dataItem, false).As<DataRecord>();
            if (record is null)
            {
                return;
            }

            if (this.ProjectsGrid.ActiveDataItem != dataItem)
            {
                this.ProjectsGrid.ActiveDataItem = dataItem;
            }

            if (!record.IsSelected)
            {
                ProjectsGrid.SelectedItems.Cells.Clear();
                ProjectsGrid.SelectedItems.Fields.Clear();
                ProjectsGrid.SelectedItems.Records.Clear();
                ProjectsGrid.SelectedItems.Records.Add(record);
            }
        }

        /// <summary>
        /// Uses the selected case records, or all data records when nothing is selected. allLinked
        /// is true only when every record in that set is linked, and false for an empty set. With a
        /// selection, only the "selected" button pair shows; without one, only the "all" pair
        /// shows. With three cases selected and two linked, Link Selected shows.
        /// </summary>
        private void OnSyncSelection()
        {
            try
            {
                bool allLinked = false;
                bool includesSelection = false;
                List<DataRecord> records = GetSelectedCaseRecords();

                if (records.Any())
                {
                    includesSelection = true;
                }
                else if (CaseGrid.Records.Any())
                {
                    foreach (var record in CaseGrid.Records)
                    {
                        if (record is DataRecord)
                        {
                            records.Add((DataRecord)record);
                        }
                    }
                }

                foreach (DataRecord record in records)
                {
                    // A record not backed by a DataRowView ends the method and leaves every
                    // button's visibility as it was.
                    if (record.DataItem is not DataRowView rowView)
                    {
                        return;
                    }

                    // A null result, meaning the column is missing, counts as not linked and stops
                    // the loop.
                    if (IsLinkedToProjectStart(rowView) == true)
                    {
                        allLinked = true;
                    }
                    else
                    {
                        allLinked = false;
                        break;
                    }
                }

                if (includesSelection)
                {
                    if (allLinked)
                    {
                        LinkSelectedCasesButton.Visibility = Visibility.Collapsed;
                        UnlinkSelectedCasesButton.Visibility = Visibility.Visible;
                        LinkSelectedCasesMenu.Visibility = Visibility.Collapsed;
                        UnlinkSelectedCasesMenu.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        UnlinkSelectedCasesButton.Visibility = Visibility.Collapsed;
                        LinkSelectedCasesButton.Visibility = Visibility.Visible;
                        UnlinkSelectedCasesMenu.Visibility = Visibility.Collapsed;
                        LinkSelectedCasesMenu.Visibility = Visibility.Visible;
                    }
                    LinkAllCasesButton.Visibility = Visibility.Collapsed;
                    UnlinkAllCasesButton.Visibility = Visibility.Collapsed;
                    LinkAllCasesMenu.Visibility = Visibility.Collapsed;
                    UnlinkAllCasesMenu.Visibility = Visibility.Collapsed;
                }
                else
                {
                    if (allLinked)
                    {
                        LinkAllCasesButton.Visibility = Visibility.Collapsed;
                        UnlinkAllCasesButton.Visibility = Visibility.Visible;
                        LinkAllCasesMenu.Visibility = Visibility.Collapsed;
                        UnlinkAllCasesMenu.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        UnlinkAllCasesButton.Visibility = Visibility.Collapsed;
                        LinkAllCasesButton.Visibility = Visibility.Visible;
                        UnlinkAllCasesMenu.Visibility = Visibility.Collapsed;
                        LinkAllCasesMenu.Visibility = Visibility.Visible;
                    }
                    LinkSelectedCasesButton.Visibility = Visibility.Collapsed;
                    UnlinkSelectedCasesButton.Visibility = Visibility.Collapsed;
                    LinkSelectedCasesMenu.Visibility = Visibility.Collapsed;
                    UnlinkSelectedCasesMenu.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Marks every edit validation error handled, which stops the grid's default response to
        /// the error.
        /// </summary>
        private void OnDataGridEditModeValidationError(object? sender, Infragistics.Windows.DataPresenter.Events.EditModeValidationErrorEventArgs e)
        {
            e.Handled = true;
        }

        #endregion //Methods
    }
}
