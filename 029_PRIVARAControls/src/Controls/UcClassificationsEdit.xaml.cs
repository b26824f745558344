namespace PRIVARA.Controls.Controls
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Behaviors;
    using PRIVARA.Behaviors;
    using Common;
    using Custom_Controls;
    using Infragistics.Windows.DataPresenter;
    using Infragistics.Windows.DataPresenter.Events;
    using ViewModels;
    using ViewModels.Classes;
    using static PRIVARA.Controls.Custom_Controls.HeaderedControlWithSideExpander;
    using PhdSql.Framework.Dal;
    using PhdSql.Tables.Projects;
    using PRIVARA.Utilities;

    public partial class UcClassificationsEdit : UserControl, IDisposableComponent
    {
        private bool _expandingAll;


        public UcClassificationsEdit()
        {
            InitializeComponent();

            if (DialogLockBehavior.HasBehavior(this))
                DialogLockBehavior.DetachFromElement(this);

            if (DialogLockBehavior.HasBehavior(GridPanel))
                DialogLockBehavior.DetachFromElement(GridPanel);

            if (DialogLockBehavior.HasBehavior(SidePanelGrid))
                DialogLockBehavior.DetachFromElement(SidePanelGrid);

            // Locking is attached unless a power user already holds single-user mode on this
            // database. The three elements are detached first, so a second construction never
            // stacks two locks on one element.
            if (!CurrentUserClass.Instance.IsPowerUser || !PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
            {
                DialogLockBehavior.AttachToElement(this, "InSingleUser", CurrentUserClass.Instance, true);
                DialogLockBehavior.AttachToElement(GridPanel, "InSingleUser", CurrentUserClass.Instance, true);
                DialogLockBehavior.AttachToElement(SidePanelGrid, "InSingleUser", CurrentUserClass.Instance, true);
            }

            // The single-user prompt is shown only to a power user whose database is not yet in
            // single-user mode. In every other case it stays hidden, but it still takes up layout
            // space because it is Hidden rather than Collapsed.
            if (!CurrentUserClass.Instance.IsPowerUser || PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
            {
                SingleUserText.Visibility = Visibility.Hidden;
                SingleUserButton.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The window is looked up on Loaded because the control has no ancestor while its
        /// constructor runs. When it is hosted outside a Window, no close check is installed.
        /// </summary>
        private void OnUcClassificationsEditOnLoaded(object sender, RoutedEventArgs e)
        {
            // Added a closing handler to the hosting window to prevent the hosting window being closed when the information in 
            // the classifications are not valid
            var parentWindow = this.GetAncestorByType<Window>();
            if (parentWindow == null)
                return;

            parentWindow.Closing += OnDialogClosing;
        }


        /// <summary>
        ///     Closing event handler added to validate the entered information and prevent the hosting window being closed on
        ///     error
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDialogClosing(object sender, CancelEventArgs e)
        {
            // We need to be able to discriminate between a direct call to close this dialog window and one initiated by 
            // the Apply command so we set a flag on the viewmodel to prevent the Apply command from triggering 
            // a dialog close (if it doesn't fail validation checks on the form data) because without it this code
            // will get called twice even after you've changed the "to close the dialog if products are valid" flag. 

            ViewModel.CheckProductsAreValidOnClose = true;
            // Pending cell edits in all three grids are committed before the flag is read, so the
            // check and Apply see the values as typed.
            ExitEditMode();
            // Committing an edit can reset this flag. If it is false after ExitEditMode, the data
            // failed the checks and the window stays open.
            if (!ViewModel.CheckProductsAreValidOnClose)
            {
                e.Cancel = true;
                return;
            }

            // Apply failing also keeps the window open. Only a successful close unhooks the
            // handler, so a cancelled close is checked again next time.
            if (!ViewModel.Apply())
            {
                e.Cancel = true;
                return;
            }

            // Discard the event handler we added
            if (sender is Window window)
                window.Closing -= OnDialogClosing;

            return;
        }


        #region IDisposableComponent Members

        /// <summary>
        ///     Cleanup / reset member data when the viewmodel signals that the component has been
        ///     closed.
        /// </summary>
        public void Dispose()
        {
            // The DataContext is cleared first so bindings drop the view model before behaviours
            // and cell styles are removed from the grids.
            DataContext = null;

            DialogLockBehavior.DetachFromElement(this);

            DialogWindow.DetachBehaviors(GridPanel);
            DialogWindow.DetachBehaviors(ClassificationsDataGrid);
            DialogWindow.DetachBehaviors(AvailableCategoriesDataGrid);
            DialogWindow.DetachBehaviors(AvailableSubCategoriesDataGrid);

            DialogWindow.RemoveCustomCellValuePresenterStyles(ClassificationsDataGrid);
            DialogWindow.RemoveCustomCellValuePresenterStyles(AvailableCategoriesDataGrid);
            DialogWindow.RemoveCustomCellValuePresenterStyles(AvailableSubCategoriesDataGrid);

        }

        #endregion

        private void ExitEditMode()
        {
            ExitEditMode(ClassificationsDataGrid);
            ExitEditMode(AvailableCategoriesDataGrid);
            ExitEditMode(AvailableSubCategoriesDataGrid);
        }

        private void ExitEditMode(XamDataGrid dataGrid)
        {
            var cell = dataGrid.ActiveCell;
            if (cell != null && cell.IsInEditMode)
            {
                cell.EndEditMode();
            }

            // The commit command also runs when no cell is in edit mode, so a new or changed
            // record that is not being edited is still written to the source.
            dataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
        }

        /// <summary>
        /// Moving focus into one grid commits the edits in the other two, so at most one grid holds
        /// an uncommitted edit at a time.
        /// </summary>
        private void OnDataGridGotFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender != ClassificationsDataGrid)
                ExitEditMode(ClassificationsDataGrid);

            if (sender != AvailableCategoriesDataGrid)
                ExitEditMode(AvailableCategoriesDataGrid);

            if (sender != AvailableSubCategoriesDataGrid)
                ExitEditMode(AvailableSubCategoriesDataGrid);
        }


        #region Dependency Properties

        public CorpClassificationsEditViewModel ViewModel => DataContext as CorpClassificationsEditViewModel;

        #endregion

        #region Headered Control "Magic"
        /// <summary>
        /// Called when a new record is initialized within a XamDataGrid. This is used when we 
        /// run some filters/select certain columns which "add a new record" but it is "uninitialized" and 
        /// not shown in the UI. If the record is not committed to the datasource and then some other part of 
        /// the UI is explicitly queried it will be included in that query (because its in the datasource) 
        /// causing a blank item to show. 
        /// 
        /// This handler was introduced in order to commit the new record at this point (even if it is 
        /// empty at this point) and then fill the actual data AFTER the record has been committed. 
        /// 
        /// This is an noted issue on the Infragistics forums. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AvailableCategoriesDataGridOnInitializeRecord(object sender, InitializeRecordEventArgs e)
        {
            if (ViewModel != null && ViewModel.AddMode)
            {
                EditLastRecord(AvailableCategoriesDataGrid);
            }
        }

        private void AvailableSubCategoriesDataGridOnInitializeRecord(object sender, InitializeRecordEventArgs e)
        {
            if (ViewModel != null && ViewModel.AddMode)
            {
                EditLastRecord(AvailableSubCategoriesDataGrid);
            }
        }

        private void ClassificationsDataGridOnInitializeRecord(object sender, InitializeRecordEventArgs e)
        {
            if (ViewModel == null)
                return;

            if (ViewModel.AddMode)
            {
                // Collapsing the existing records before a new one is edited keeps the last
                // record, the new one, in view at the top level.
                Collapse(ClassificationsDataGrid.ViewableRecords);
                EditLastRecord(ClassificationsDataGrid);
            }

            // NewItem is cleared every time a record is initialised, whether or not AddMode was
            // set.
            if (ViewModel.NewItem != null)
                ViewModel.NewItem = null;
        }

        public void ClassificationsDataGridAssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
        {
            // The next thing XamDataGrid does after the view is loaded is to create our data records and populate/bind these records to the grids items 
            // at record index 1. When this process requests a FieldLayout from way back in the init stage the application crashes 
            // as the code assumes the FieldLayouts collection has already been populated by the viewmodel
            // this will happen in the Loaded event of the corpclassificationseditview 
            if (e.Item == null)
                return;

            // Data items are checked by type name, so any item that is not a GridItem keeps the
            // layout the grid chose itself.
            if (e.Item.GetType().Name != "GridItem")
                return;

            var ge = (GridItem)e.Item;
            // DisplayStyle must match the key of a FieldLayout that is already present. Otherwise
            // the indexer fails.
            e.FieldLayout = ClassificationsDataGrid.FieldLayouts[ge.DisplayStyle];
        }

        public void ClassificationsDataGridRecordsInViewChanged(object sender, RecordsInViewChangedEventArgs e)
        {
            var dg = (XamDataGrid)e.Source;
            if (dg != null && ViewModel != null)
            {
                if (dg.ActiveDataItem == null)
                    return;

                if (dg.ActiveDataItem.GetType().Name != "GridItem")
                    return;

                var item = (GridItem)dg.ActiveDataItem;
                if (item.DisplayStyle == "Classification")
                {
                    ViewModel.SelectedClassification = item;
                }
            }

            // Group-by and summary records are expanded again every time the view changes, whether
            // or not a view model is present.
            foreach (Record gr in ClassificationsDataGrid.Records)
            {
                if (gr.RecordType == RecordType.GroupByRecord|| gr.RecordType == RecordType.SummaryRecord)
                {
                    gr.IsExpanded = true;
                }
            }
        }


        public void ClassificationsDataGridRecordExpanded(object sender, RecordExpandedEventArgs e)
        {
            // ExpandAll raises RecordExpanded for every record. This guard stops each of those
            // events from changing the selection.
            if (_expandingAll)
            {
                return;
            }

            if (ViewModel == null)
                return;

            var rec = e.Record as DataRecord;
            if (rec == null)
                return;

            var req = (GridItem)rec.DataItem;
            if (req == null)
                return;

            // The expanded record becomes the selected item and also the active record in the
            // grid.
            ViewModel.SelectedClassificationGridItem = req;
            SetExpansion(ClassificationsDataGrid.Records, req);
            ClassificationsDataGrid.ActiveRecord = rec;
            ClassificationsDataGrid.ActiveRecord.IsSelected = true;
        }

        public void SetExpansion(RecordCollectionBase records, GridItem requestItem)
        {
        }


        public void ExpandParents(RecordCollectionBase records, GridItem requestItem)
        {
            if (requestItem == null)
                return;

            foreach (Record rec in records)
            {
                if (rec.RecordType == RecordType.GroupByRecord || rec.RecordType == RecordType.SummaryRecord)
                {
                    var grp = (GroupByRecord)rec;
                    if (grp.HasChildren)
                    {
                        ExpandParents(grp.ChildRecords, requestItem);
                    }
                }
                else if (rec.RecordType == RecordType.DataRecord)
                {
                    var drd = (DataRecord)rec;
                    // The match is made on GridId rather than on reference. A data record found
                    // here ends the scan of the current collection only, not the outer recursion.
                    if (((GridItem)drd.DataItem).GridId == requestItem.GridId)
                    {
                        ExpandTree(rec);
                        return;
                    }

                    if (drd.HasChildren)
                    {
                        ExpandParents(drd.ChildRecords, requestItem);
                    }
                }
                else if (rec.RecordType == RecordType.ExpandableFieldRecord)
                {
                    var efr = (ExpandableFieldRecord)rec;
                    if (efr.HasChildren)
                    {
                        ExpandParents(efr.ChildRecords, requestItem);
                    }
                }
            }
        }

        public void CollapseGrid()
        {
            Collapse(ClassificationsDataGrid.ViewableRecords);
        }

        public void Collapse(ViewableRecordCollection records)
        {
            foreach (Record rec in records)
            {
                rec.IsExpanded = false;
                if (rec.HasChildren)
                {
                    Collapse(rec.ViewableChildRecords);
                }
            }
        }

        /// <summary>
        /// The record and up to four of its ancestors are expanded. The last check repeats the
        /// fourth level, so a fifth ancestor is never reached.
        /// </summary>
        public void ExpandTree(Record rec)
        {
            rec.IsExpanded = true;

            if (rec.ParentRecord == null)
                return;

            rec.ParentRecord.IsExpanded = true;

            if (rec.ParentRecord.ParentRecord == null)
                return;

            rec.ParentRecord.ParentRecord.IsExpanded = true;

            if (rec.ParentRecord.ParentRecord.ParentRecord == null)
                return;

            rec.ParentRecord.ParentRecord.ParentRecord.IsExpanded = true;

            if (rec.ParentRecord.ParentRecord.ParentRecord.ParentRecord == null)
                return;

            rec.ParentRecord.ParentRecord.ParentRecord.ParentRecord.IsExpanded = true;

            if (rec.ParentRecord.ParentRecord.ParentRecord.ParentRecord == null)
                return;

            rec.ParentRecord.ParentRecord.ParentRecord.ParentRecord.IsExpanded = true;
        }

        private void EditLastRecord(XamDataGrid xGrid)
        {
            xGrid.FieldSettings.AllowEdit = true;

            // The newest record is taken to be the last one in the top-level collection, and it
            // must have a "Label" cell. An empty collection makes the index -1 and throws.
            var lastRecord = (DataRecord)xGrid.Records[xGrid.Records.Count - 1];
            lastRecord.Cells["Label"].IsActive = true;
            xGrid.ExecuteCommand(DataPresenterCommands.StartEditMode);

            // AddMode is reset after one use, so only the first record initialised after an add
            // starts in edit mode.
            if (ViewModel != null)
                ViewModel.AddMode = false;
        }

        private void OnGridTextBoxPreviewDrop(object sender, DragEventArgs e)
        {
            // Drops onto grid text boxes are always treated as copies. DragOver is marked handled
            // so the grid's own drag handling cannot override the effect.
            e.Effects = DragDropEffects.Copy;
        }

        private void OnGridTextBoxPreviewDragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }


        private void OnDataGridKeyDown(object sender, KeyEventArgs e)
        {
            if (ViewModel == null)
                return;

            if (e.Key != Key.Delete)
                return;

            if (!(sender is XamDataGrid gridSender))
                return;

            if (!(gridSender.ActiveRecord is DataRecord rec))
                return;

            // Delete acts on the active record even while a cell is being edited. Group and
            // summary records are ignored.
            ViewModel.DeleteItem(rec.DataItem);
        }
        #endregion

        #region ShowHide Button
        private void OnExpandItemClick(object sender, RoutedEventArgs e)
        {
            _expandingAll = true;
            ClassificationsDataGrid.Records.ExpandAll(true);
            _expandingAll = false;
        }

        private void OnCollapseItemClick(object sender, RoutedEventArgs e)
        {
            CollapseGrid();
        }
        #endregion

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            bool goSingle = true;

            // This method requires the case be saved before proceeding
            // Ref: (ACA 1567)

            if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
            {
                CaseUtilities.Instance.CheckForSave(delegate(PrivaraDialogResults result)
                {
                    // The case is checked again inside the callback, because it may have been
                    // saved or reverted while the prompt was open.
                    if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
                    {
                        switch (result)
                        {
                            case PrivaraDialogResults.Yes:
                                CurrentCaseCl.Instance.Save(false, false, true);
                                break;

                            case PrivaraDialogResults.Cancel:
                                goSingle = false;
                                break;
                        }
                    }
                });
            }

            // goSingle takes the Cancel answer only if CheckForSave runs its callback before
            // returning.
            if (goSingle)
            {
                // The prompt is hidden once the switch starts. Single-user input mode is entered
                // only when the view is not already in database mode.
                MouseManager.StartTransaction();
                SingleUserText.Visibility = Visibility.Hidden;
                SingleUserButton.Visibility = Visibility.Hidden;

                if (!ViewManager.InDatabaseMode)
                {
                    ViewManager.EnterSingleUserInputMode();
                }
                MouseManager.EndTransaction(true);
            }
        }

        private void UcClassificationsEdit_OnUnloaded(object sender, RoutedEventArgs e)
        {
            DialogLockBehavior.DetachFromElement(this);
            DialogLockBehavior.DetachFromElement(GridPanel);
            DialogLockBehavior.DetachFromElement(SidePanelGrid);
        }
    }
}
