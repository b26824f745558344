/*
 * Hosts the corporate conventions dialog over the shared CorpConventionViewModel singleton, which
 * the constructor loads and sets as DataContext before the XAML is built. On load the control
 * hooks the parent window. It binds the window width two-way to the view model, installs
 * CloseWindowAction so a save can close the window, and saves pending changes on any other close.
 * Grid handlers pass selection, edit and expand/collapse events to view-model calls and keep
 * ExpanderToggle in step with the grid. Compare mode expands both grids, and a single-user button
 * switches the session into single-user input mode. Dispose undoes the window binding, behaviors,
 * close action and custom cell presenters.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Linq;
using System;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using Binding = System.Windows.Data.Binding;
using DataRecord = Infragistics.Windows.DataPresenter.DataRecord;
using XamDataGrid = Infragistics.Windows.DataPresenter.XamDataGrid;
using Record = Infragistics.Windows.DataPresenter.Record;

namespace PRIVARA.Controls
{
    ///<summary>
    /// Interaction logic for UcConventions.xaml
    ///</summary>
    public partial class UcConventions : IDisposableComponent
    {
        #region Private Members
        /// <summary>
        /// Set once CompareDataGrid has been expanded for the current comparison, so later in-view
        /// changes do not expand it again. It is cleared when the comparison ends.
        /// </summary>
        private bool _compared;
        /// <summary>
        /// True only when the close was started through CloseWindowAction; OnDialogClosing then
        /// skips its own SaveChanges call.
        /// </summary>
        private bool _closeOnSaveButtonClick;
        #endregion

        public UcConventions()
        {
            // Data is loaded and the DataContext is set before InitializeComponent, so the
            // bindings created by the XAML resolve against a populated view model.
            CorpConventionViewModel.Instance.LoadData();
            DataContext = CorpConventionViewModel.Instance;
            InitializeComponent();

            // The dialog lock is attached unless the user is a power user who is already in
            // single-user mode for the current database.
            if (!CurrentUserClass.Instance.IsPowerUser || !PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
            {
                DialogLockBehavior.AttachToElement(this, "InSingleUser", CurrentUserClass.Instance);
            }
            // Non-power users and sessions already in single-user mode get the single-user
            // controls hidden and InSingleUserMode set to true. Only a power user outside
            // single-user mode sees the button and gets false.
            if (!CurrentUserClass.Instance.IsPowerUser || PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
            {
                SingleUserText.Visibility = Visibility.Collapsed;
                SingleUserButton.Visibility = Visibility.Collapsed;
                CorpConventionViewModel.Instance.InSingleUserMode = true;
            }
            else
            {
                CorpConventionViewModel.Instance.InSingleUserMode = false;
            }
        }

        /// <summary>
        /// Reverses what the constructor and OnConventionsDialogLoaded attached. CloseWindowAction
        /// lives on the static view model and captures this control and its window, so it is
        /// cleared here.
        /// </summary>
        public void Dispose()
        {
            DataContext = null;
            DialogLockBehavior.DetachFromElement(this);
            DialogWindow.DetachBehaviors(ConventionDataGrid);
            var window = VisualTreeHelperExtensions.GetAncestorByType<Window>(this);
            if (window != null)
            {
                System.Windows.Data.BindingOperations.ClearBinding(window, WidthProperty);
            }

            CorpConventionViewModel.Instance.CloseWindowAction = null;
            RemoveCustomPresenters();
        }

        /// <summary>
        /// Need to remove the custom presenter we created for the PhdModUnit and PhdModSubUnit to stop the memory leak that happens on
        /// all custom controls.
        /// </summary>
        private void RemoveCustomPresenters()
        {
            try
            {
                // Any exception here, for example from a layout or field key not present in a
                // grid, is logged so that Dispose still finishes.
                ConventionDataGrid.FieldLayouts["Unit"].Fields["NUnit"].Settings.CellValuePresenterStyle = null;
                CompareDataGrid.FieldLayouts["Unit"].Fields["NUnit"].Settings.CellValuePresenterStyle = null;
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "UcConventions.RemoveCustomPresenters", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), ex);
            }
        }

        private void OnConventionsDialogLoaded(object sender, RoutedEventArgs e)
        {
            // Skips all window wiring in the designer.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            _closeOnSaveButtonClick = false;
            var parentWindow = VisualTreeHelperExtensions.GetAncestorByType<Window>(this);
            // Without a parent Window nothing is hooked, so there is no save-on-close and
            // CloseWindowAction is left unchanged.
            if (parentWindow == null) return;
            parentWindow.Closing += OnDialogClosing;
            // The view model calls this action to close the window. Setting the flag first stops
            // OnDialogClosing from calling SaveChanges.
            CorpConventionViewModel.Instance.CloseWindowAction = new Action(() =>
            {
                _closeOnSaveButtonClick = true;
                parentWindow.Close();
            });
            parentWindow.MinHeight = 400;
            parentWindow.MinWidth = 540;
            // TwoWay lets the view model both set and pick up the dialog width; Dispose clears
            // this binding.
            parentWindow.SetBinding(WidthProperty, new Binding { Path = new PropertyPath("ParentWidth"), Source = CorpConventionViewModel.Instance, Mode = System.Windows.Data.BindingMode.TwoWay });

            //Need to reset the state of the conventions before bringing up the dialog or else we get a slight delay.
            CorpConventionViewModel.Instance.ResetActiveStates();
        }

        private void OnDialogClosing(object sender, CancelEventArgs e)
        {
            // Any close other than one through CloseWindowAction, such as the title-bar button,
            // saves pending changes.
            if (!_closeOnSaveButtonClick)
            {
                CorpConventionViewModel.Instance.SaveChanges();
            }

            var w = sender as Window;
            if (w != null)
            {
                // Detaches the handler, so this control's closing logic runs only once for this
                // window.
                w.Closing -= OnDialogClosing;
            }
        }

        private void EndComparisonButtonClick(object sender, RoutedEventArgs e)
        {
            // Reset so that the next comparison expands CompareDataGrid again on its first in-view
            // change.
            _compared = false;
            ConventionDataGrid.Records.CollapseAll(true);
            // Deferred scrolling replaces the Immediate mode that CompareButtonClick set.
            ConventionDataGrid.ScrollingMode = ScrollingMode.Deferred;
            ExpanderToggle.IsChecked = false;

            _compared = false;
        }

        private void ConventionDataGridSelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            var dataGrid = sender as XamDataGrid;
            if (dataGrid == null) return;
            // While comparing, selection changes raised from unit rows are ignored, so they do not
            // replace the convention selection.
            if (CorpConventionViewModel.Instance.Comparing == true && e.OriginalSource is CorpConventionUnitCl) return;
            // Only records bound to ConventionItem are passed on. The list can be empty, for
            // example when only unit rows or nothing is selected.
            var convention = dataGrid.SelectedItems.OfType<DataRecord>().Where(dataRecord => dataRecord.DataItem is ConventionItem).Select(dataRecord => (ConventionItem)dataRecord.DataItem).ToList();
            CorpConventionViewModel.Instance.OnSelectionChanged(convention);
        }

        private void OnEditModeEnded(object sender, EditModeEndedEventArgs e)
        {
            var dataGrid = sender as XamDataGrid;
            if (dataGrid == null) return;
            // Makes the record of the edited cell the grid's only selected record.
            dataGrid.SelectedItems.Records.Clear();
            dataGrid.SelectedItems.Records.Add(e.Cell.Record);
        }

        private void CompareButtonClick(object sender, RoutedEventArgs e)
        {
            // Expands every record, child levels included, and switches to immediate scrolling for
            // the comparison.
            ConventionDataGrid.Records.ExpandAll(true);
            ConventionDataGrid.ScrollingMode = ScrollingMode.Immediate;
        }

        private void CompareDataGridRecordsInViewChanged(object sender, RecordsInViewChangedEventArgs e)
        {
            // Expands CompareDataGrid only once per comparison, on its first in-view change.
            if (_compared) return;
            _compared = true;
            CompareDataGrid.Records.ExpandAll(true);
        }

        private void ConventionsDataGridRecordsInViewChanged(object sender, RecordsInViewChangedEventArgs e)
        {
            UpdateExpanderToggleState();
        }

        private void OnExpandItemClick(object sender, RoutedEventArgs e)
        {
            ConventionDataGrid.Records.ExpandAll(true);
        }

        private void OnCollapseItemClick(object sender, RoutedEventArgs e)
        {
            ConventionDataGrid.Records.CollapseAll(true);
        }

        private void OnRecordExpanded(object sender, RecordExpandedEventArgs e)
        {
            UpdateExpanderToggleState();
        }

        private void OnRecordCollapsed(object sender, RecordCollapsedEventArgs e)
        {
            UpdateExpanderToggleState();
        }

        private void UpdateExpanderToggleState()
        {
            // A hidden toggle is left unchanged.
            if (!ExpanderToggle.IsVisible) return;

            // Stays null when expansion is mixed, for example 2 of 3 records expanded, so the
            // toggle keeps its last value. With no records, All returns true and the toggle
            // becomes checked.
            bool? state = null;
            //If all records are expanded then set our toggle button to the checked state
            if (ConventionDataGrid.Records.All(r => r.IsExpanded)) state = true;
            //Else if all the records are collapsed then set our toggle button to the unchecked state
            else if (ConventionDataGrid.Records.All(r => !r.IsExpanded)) state = false;

            if (state != null)
            {
                if (ExpanderToggle.IsChecked != state.Value)
                {
                    ExpanderToggle.IsChecked = state.Value;
                }
            }
        }
        #region Single User Mode

        private void OnSingleUserModeClick(object sender, RoutedEventArgs e)
        {
            // Stays true unless the save prompt is answered with Cancel; it is read after
            // CheckForSave returns.
            var goSingle = true;
            if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
                CaseUtilities.Instance.CheckForSave((result) =>
                {
                    // The dirty state is checked again inside the callback before the answer is
                    // acted on.
                    if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
                    {
                        switch (result)
                        {
                            case PrivaraDialogResults.Yes:
                                // Yes saves the case before the switch. Any result other than Yes
                                // or Cancel switches without saving.
                                CurrentCaseCl.Instance.Save(false, false, true);
                                break;
                            case PrivaraDialogResults.Cancel:
                                goSingle = false;
                                break;
                        }
                    }
                });

            if (goSingle)
            {
                MouseManager.StartTransaction();

                SingleUserText.Visibility = Visibility.Collapsed;
                SingleUserButton.Visibility = Visibility.Collapsed;
                // Hides the single-user prompt and marks the view model, matching the
                // constructor's branch for sessions already in single-user mode.
                CorpConventionViewModel.Instance.InSingleUserMode = true;

                //Turn on single user mode if it got opened outside of input mode
                if (!ViewManager.InDatabaseMode)
                {
                    ViewManager.EnterSingleUserInputMode();
                }

                MouseManager.EndTransaction(true);
            }
        }

        #endregion
    }
}
