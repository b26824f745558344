/*
 * Ties the ribbon's lists and menus to their view models. It picks the active user view and its
 * hot keys, binds the report controls, and rebuilds the batch-report and integration menus
 * whenever they are loaded or opened. It also handles login and case-list events, and reloads the
 * project, case and scenario lists. PrepareViews creates the shared _lvm on its first call, and
 * the hot-key callbacks return null or do nothing until it exists. PrepareLists resets the shared
 * _loggingIn counter to 0, and OnLoginCancelled reads that counter to choose between showing the
 * window again and closing it.
 */
using Infragistics.Windows.Ribbon;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.Controls;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Resources.Properties;
using PRIVARA.UiCore.Extensions;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Preferences;
using PRIVARA.ViewModels.Reports;
using PRIVARA.ViewModels.ScenarioManager;
using PRIVARA.ViewModels.ViewModels;
using PRIVARA.ViewModels.ViewModels.Integrations;

namespace PRIVARA.PHDWin
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : XamRibbonWindow, IMainWindow
    {
        #region PrepareViews
        /// <summary>
        /// Chooses the selected view in three steps: the view whose id matches the user's current
        /// view id, then a view labelled "Blank" that cannot change access type, then the first
        /// view. For example, with isEnabled true and no id match, the Blank view is chosen. The
        /// view and ribbon buttons also take their enabled state from isEnabled.
        /// </summary>
        private void PrepareViews(bool isEnabled)
        {
            LogCl.Instance.GuiLogMsg("Start of PrepareViews");

            UserViewsCl aboutView = null;
            // Only the first call creates, loads and binds the view list; later calls reuse the
            // same list without reloading it.
            if (_lvm == null)
            {
                LogCl.Instance.GuiLogMsg("Before UserViewsViewModel.Instance");
                _lvm = UserViewsViewModel.Instance;
                LogCl.Instance.GuiLogMsg("Before UserViewsViewModel.Instance.Load");
                UserViewsViewModel.Instance.Load();
                LogCl.Instance.GuiLogMsg("Before LayoutsEditor.DataContext");
                LayoutsEditor.DataContext = _lvm;
                LogCl.Instance.GuiLogMsg("Before LayoutsEditor.ItemsSource");
                LayoutsEditor.ItemsSource = _lvm.WorkList;
            }

            // Hot keys are registered only when at least one view exists.
            if (_lvm.WorkList.Any()) // Views found
            {
                AddViewsHotKeys();
                aboutView = _lvm.WorkList.FirstOrDefault(af => af.ViewsXamlId == CurrentUserClass.Instance.CurrentViewId);

                // When isEnabled is false the saved view is ignored even if it was found, so a
                // disabled user always lands on Blank or the first view.
                if (aboutView == null || !isEnabled) // Couldn't get the database view, or user doesn't have editing cases
                {
                    var blankView = _lvm.WorkList.FirstOrDefault(af => af.Label == "Blank" && !af.CanChangeAccessType);

                    if (blankView != null)
                    {
                        aboutView = blankView;
                    }
                    else
                    {
                        // First() cannot throw here because the list was checked to be non-empty
                        // above.
                        aboutView = _lvm.WorkList.First(); // Use the first view; primary resources aren't available
                    }
                }
            }
            else
            {
                // With no views, aboutView stays null, so the selection is cleared and the view
                // buttons below are disabled.
                isEnabled = false;
            }

            _lvm.SelectedItem = aboutView;
            _lvm.UserViewsAreEnabled = isEnabled;

            RefreshCurrentViewButton.IsEnabled = isEnabled;
            FavoriteButton.IsEnabled = isEnabled;
            SaveViewButton.IsEnabled = isEnabled;
            // The save button is also dimmed, not only disabled.
            SaveViewButton.Opacity = isEnabled ? 1 : 0.6;

            LogCl.Instance.GuiLogMsg("End of PrepareViews");
        }
        #endregion

        #region AddViewsHotKeys
        /// <summary>
        /// Registers three callbacks under the "Views" category: one lists the labels, one applies
        /// saved keys, and one selects a view when its key is pressed. Saved keys are then applied
        /// at once. This runs on every PrepareViews call that finds views.
        /// </summary>
        private void AddViewsHotKeys()
        {
            CustomizeKeysViewModel.AddDynamicHotKeysHandlers("Views", GetViewsLabels, AssignViewHotKeys, this.SelectHotKeyViewLayout);
            UpdateViewsHotKeys();
        }
        #endregion

        #region UpdateViewsHotKeys
        /// <summary>
        /// Reads the stored "Views" hot keys and copies them onto the current view list.
        /// </summary>
        private void UpdateViewsHotKeys()
        {
            var savedKeys = CustomizeKeysViewModel.GetDynamicHotKeys("Views");
            this.AssignViewHotKeys(savedKeys);
        }
        #endregion

        #region SelectHotKeyViewLayout
        /// <summary>
        /// Runs when a view hot key is pressed and selects the layout by label; a null key returns
        /// false without selecting anything.
        /// </summary>
        public bool SelectHotKeyViewLayout(DynamicHotKey reportInfo)
        {
            if (reportInfo == null)
            {
                return false;
            }

            return this.SelectViewLayout(reportInfo.Label);
        }
        #endregion

        #region GetViewsLabels
        /// <summary>
        /// Returns labels in list order; returns null, not an empty list, before the view list
        /// exists.
        /// </summary>
        private List<object> GetViewsLabels()
        {
            if (_lvm == null || _lvm.WorkList == null)
            {
                return null;
            }

            var views = new List<object>();
            foreach (UserViewsCl aboutView in _lvm.WorkList)
            {
                views.Add(aboutView.Label);
            }

            return views;
        }
        #endregion

        #region AssignViewHotKeys
        /// <summary>
        /// Resets every view's key. A view takes the key of the first entry with the same label, or
        /// an empty string if none matches, so stale keys are cleared. A null list clears all keys,
        /// and views that share a label get the same key.
        /// </summary>
        private void AssignViewHotKeys(List<DynamicHotKey> hotKeys)
        {
            if (_lvm == null || _lvm.WorkList == null)
            {
                return;
            }

            foreach (UserViewsCl aboutView in _lvm.WorkList)
            {
                string hotKey = string.Empty;
                if (hotKeys != null)
                {
                    var key = hotKeys.FirstOrDefault(h => h.Label == aboutView.Label);
                    if (key != null)
                    {
                        hotKey = key.HotKey;
                    }
                }

                aboutView.HotKey = hotKey;
            }
        }
        #endregion

        #region OnCaseListSelectionChanged
        /// <summary>
        /// ea.Data carries the case id as text. Convert.ToInt32 turns null into 0 and throws on
        /// non-numeric text. The id is written, and an open case-list flyout closed, only when the
        /// id changes. The handler always returns false.
        /// </summary>
        private bool OnCaseListSelectionChanged(object sender, EventManager.PhdEventArgs<string> ea)
        {
            if (CurrentUserClass.Instance != null && CurrentUserClass.Instance.CurrentCaseId != Convert.ToInt32(ea.Data))
            {
                CurrentUserClass.Instance.CurrentCaseId = Convert.ToInt32(ea.Data);
                if (Dm.CurrentFlyoutPane != null && Dm.CurrentFlyoutPane.Name == "CaseListDock")
                {
                    UserInterfaceEvents.ClosePaneFlyout(Dm.CurrentFlyoutPane);
                }
            }

            return false;
        }

        #endregion

        #region OnLoginAttempt
        /// <summary>
        /// Sets the cursor with true; the failed and cancelled handlers set it back with false.
        /// </summary>
        private static bool OnLoginAttempt(object sender, EventManager.PhdEventArgs<string> ea)
        {
            MouseManager.SetCursor(true);
            return false;
        }
        #endregion

        #region OnLoginFailed
        /// <summary>
        /// Restores the cursor and shows the login screen again, passing the sender label.
        /// </summary>
        private bool OnLoginFailed(object sender, EventManager.PhdEventArgs<string> ea)
        {
            MouseManager.SetCursor(false);
            _loginScreen.ShowLogin(ea.SenderLabel);
            return false;
        }
        #endregion

        #region OnLoginCancelled
        /// <summary>
        /// Has three outcomes. While _loggingIn is below 1, the window and floating panes are shown
        /// again, Cancelling is cleared, and the handler returns true. For an upgrade cancel, only
        /// the login grid is reset. Any other cancel marks the window Cancelled and closes it.
        /// </summary>
        private bool OnLoginCancelled(object sender, EventManager.PhdEventArgs<string> ea)
        {
            MouseManager.SetCursor(false);
            if (_loggingIn < 1)
            {
                Visibility = Visibility.Visible;
                ShowHideFloatingPanes(true);
                CurrentUserClass.Cancelling = false;
                return true;
            }

            if (ea.SenderLabel == "UPGRADE CANCELLED")
            {
                _loginScreen.ResetGrid();
                return true;
            }

            Cancelled = true;
            Close();
            return false;
        }
        #endregion

        #region ShowHideFloatingPanes
        /// <summary>
        /// The three named docks are handled one by one before the call for the remaining floating
        /// panes.
        /// </summary>
        private void ShowHideFloatingPanes(bool show)
        {
            ViewManager.ShowHideFloatingPane(CaseListDock, show);
            ViewManager.ShowHideFloatingPane(FormsDock, show);
            ViewManager.ShowHideFloatingPane(GraphsDock, show);
            ViewManager.ShowHideFloatingPanes(show);
        }

        /// <summary>
        /// Same order as ShowHideFloatingPanes, but enables or disables the panes instead of
        /// showing or hiding them.
        /// </summary>
        private void EnableDisableFloatingPanes(bool enable)
        {
            ViewManager.EnableDisableFloatingPane(CaseListDock, enable);
            ViewManager.EnableDisableFloatingPane(FormsDock, enable);
            ViewManager.EnableDisableFloatingPane(GraphsDock, enable);
            ViewManager.EnableDisableFloatingPanes(enable);
}
        #endregion

        #region LoadReports
        /// <summary>
        /// Binds report ribbon buttons to commands on the shared ReportViewModel. Each combo box
        /// gets a display path ("Value", "Text", or null for definitions), an item source and a
        /// selected-item binding.
        /// </summary>
        private void LoadReports()
        {
            var vme = ReportViewModel.Instance;
            vme.TablesDialogView = UcReportTables.Instance;
            EditDefinitionButton.DataContext = vme;
            EditDefinitionButton.SetCommandBinding(nameof(ReportViewModel.EditDefinitionCommand), vme);
            EditGroupButton.SetCommandBinding(nameof(ReportViewModel.EditSelectedGroupCommand), vme);
            RunReportButton.SetCommandBinding(nameof(ReportViewModel.RunReportCommand), vme);
            MultiScenarioRunReportButton.SetCommandBinding(nameof(ReportViewModel.RunMultiScenarioReportCommand), vme);
            // The batch menu itself is bound to the same command as the separate batch button, so
            // clicking the menu header runs the batch reports.
            MultiBatchRunReportMenu.SetBinding(Infragistics.Windows.Ribbon.MenuTool.CommandProperty, new Binding(nameof(ReportViewModel.RunMultiBatchReportsCommand)) { Source = vme });
            MultiBatchRunReportButton.SetCommandBinding(nameof(ReportViewModel.RunMultiBatchReportsCommand), vme);
            EditTablesButton.SetCommandBinding(nameof(ReportViewModel.EditTablesCommand), vme);
            ReportManagerButton.SetCommandBinding(nameof(ReportViewModel.ReportManagerCommand), vme);
            RevenueComboBox.SetDataBinding("Value", nameof(ReportViewModel.RevenueOptions), vme);
            RevenueComboBox.SetSelectedDataBinding(nameof(ReportViewModel.SelectedRevenueOption), vme);
            CurrencyComboBox.SetDataBinding("Value", nameof(ReportViewModel.CurrencyOptions), vme);
            CurrencyComboBox.SetSelectedDataBinding(nameof(ReportViewModel.SelectedCurrencyOption), vme);
            UnitComboBox.SetDataBinding("Value", nameof(ReportViewModel.UnitOptions), vme);
            UnitComboBox.SetSelectedDataBinding(nameof(ReportViewModel.SelectedUnitOption), vme);
            SummarizationComboBox.SetDataBinding("Text", nameof(ReportViewModel.SummarizationOptions), vme);
            SummarizationComboBox.SetSelectedDataBinding(nameof(ReportViewModel.SelectedSummarizationOption), vme);
            // These three combo boxes also get the view model as DataContext, besides their
            // explicit bindings.
            DestinationComboBox.DataContext = vme;
            DestinationComboBox.SetDataBinding("Value", nameof(ReportViewModel.DestinationOptions), vme);
            DestinationComboBox.SetSelectedDataBinding(nameof(ReportViewModel.SelectedDestinationOption), vme);
            ReportDefinitionComboBox.DataContext = vme;
            ReportDefinitionComboBox.SetDataBinding(null, nameof(ReportViewModel.DefinitionOptions), vme);
            ReportDefinitionComboBox.SetSelectedDataBinding(nameof(ReportViewModel.SelectedDefinitionOption), vme);
            ReportGroupComboBox.DataContext = vme;
            ReportGroupComboBox.SetDataBinding("Text", nameof(ReportViewModel.GroupOptions), vme);
            ReportGroupComboBox.SetSelectedDataBinding(nameof(ReportViewModel.SelectedGroupOption), vme);

            // Start updating previews after the funcs have been hooked up
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DispatcherOperationCallback)(b =>
            {
                // Runs as a queued dispatcher callback; it returns null only because the callback
                // type requires an object result.
                InitializePreviewer();
                return null;
            }), null);
        }

        /// <summary>
        /// Rebuilds the batch menu each time it opens. The loop stops at index 1, so the item at
        /// index 0 is kept and all later items are removed. Only reports whose command can run get
        /// a button, and a single separator comes before the first one.
        /// </summary>
        private void OnBatchReportsMenuOpening(object sender, Infragistics.Windows.Ribbon.Events.ToolOpeningEventArgs e)
        {
            // Delete the dynamically added report options
            for (int i = MultiBatchRunReportMenu.Items.Count - 1; i > 0; i--)
            {
                MultiBatchRunReportMenu.Items.RemoveAt(i);
            }

            var margin = new Thickness(10, 0, 0, 0);
            // Update the list from the database
            var savedBatchReports = ReportViewModel.Instance.UpdateBatchReportsList();
            var startedSeparator = false;

            if (savedBatchReports.Any())
            {
                // If the icon resource is missing, buttons are still added but without a small
                // image.
                var ico = TryFindResource("RunReportThemedtIcon") as DrawingImage;
                var i = 1;
                foreach (var batchReport in savedBatchReports)
                {
                    // Skipped reports use no number, so key tips stay contiguous: reports A
                    // (cannot run), B and C give B "1" and C "2".
                    if (batchReport.RunCommand.CanExecute(batchReport))
                    {
                        var button = new Infragistics.Windows.Ribbon.ButtonTool
                        {
                            Name = string.Format("BatchReport{0}", i),
                            Id = string.Format("BatchReportTool{0}", i),
                            KeyTip = i.ToString(),
                            Caption = "Run '" + batchReport.Label + "'",
                            Command = batchReport.RunCommand,
                            CommandParameter = batchReport,
                            Margin = margin
                        };
                        button.SetValue(Infragistics.Windows.Ribbon.RibbonGroup.MaximumSizeProperty, Infragistics.Windows.Ribbon.RibbonToolSizingMode.ImageAndTextNormal);
                        if (ico != null)
                        {
                            button.SmallImage = ico;
                        }

                        // The tooltip text is the localized title followed by the quoted report
                        // label.
                        RibbonOverride.SetScreenToolTip(button, UIResources.BatchReportsRunsTitle + " '" + batchReport.Label + "'");
                        RibbonOverride.SetScreenToolTipHeader(button, UIResources.BatchReportsRunTitle);

                        if (!startedSeparator)
                        {
                            MultiBatchRunReportMenu.Items.Add(new Infragistics.Windows.Ribbon.SeparatorTool());
                            startedSeparator = true;
                        }

                        MultiBatchRunReportMenu.Items.Add(button);
                        i++;
                    }
                }
            }
        }
        #endregion

        #region LoadIntegrations
        /// <summary>
        /// Opening the integrations menu does nothing; the menu is filled by LoadIntegrations.
        /// </summary>
        private void OnIntegrationsMenuOpening(object sender, Infragistics.Windows.Ribbon.Events.ToolOpeningEventArgs e)
        {
        }

        /// <summary>
        /// Unlike the batch menu, this clears every item, index 0 included. One button is built per
        /// integration, and all share RunIntegrationCommand with the integration as parameter. The
        /// group visibilities are then updated.
        /// </summary>
        private void LoadIntegrations()
        {
            var menu = this.IntegrationTool;

            // Delete the main dynamically added control
            for (int i = menu.Items.Count - 1; i >= 0; i--)
            {
                menu.Items.RemoveAt(i);
            }

            var margin = new Thickness(10, 0, 0, 0);

            var results = IntegrationsViewModel.Instance.GetIntegrations();
            if (results.Any())
            {
                var i = 1;
                foreach (var integration in results)
                {
                    var button = new Infragistics.Windows.Ribbon.ButtonTool
                    {
                        Name = string.Format("Integration{0}", i),
                        Id = string.Format("IntegrationTool{0}", i),
                        KeyTip = i.ToString(),
                        Caption = integration.Label,
                        Command = this.RunIntegrationCommand,
                        CommandParameter = integration,
                        Margin = margin
                    };
                    // The automation id is the label with all whitespace removed, so "Well Data
                    // Tool" becomes "WellDataTool".
                    button.SetValue(AutomationProperties.AutomationIdProperty, Regex.Replace(integration.Label, @"\s+", string.Empty));
                    // Default tooltip; it is replaced below when an IntegrationCl has non-empty
                    // Notes.
                    button.SetValue(RibbonOverride.ScreenToolTipProperty, "Open " + integration.Label);
                    button.SetValue(Infragistics.Windows.Ribbon.RibbonGroup.MaximumSizeProperty, Infragistics.Windows.Ribbon.RibbonToolSizingMode.ImageAndTextNormal);

                    IntegrationCl intg = integration as IntegrationCl;
                    if (intg != null)
                    {
                        if (!string.IsNullOrEmpty(intg.Notes))
                        {
                            button.SetValue(RibbonOverride.ScreenToolTipProperty, intg.Notes);
                        }
                    }
                    else if (integration is RosettaReportCl)
                    {
                        // A RosettaReportCl button shows the icon resource as content, if the
                        // resource is found.
                        var petroVisualIcon = TryFindResource("PetroVisualIcon");
                        if (petroVisualIcon != null)
                        {
                            button.SetContent(petroVisualIcon);
                        }
                    }

                    menu.Items.Add(button);
                    i++;
                }
            }

            // A throwaway RosettaReportCl with id 0 is built just to check installation. When not
            // installed the group is collapsed, while the button is only hidden.
            var reportViewModel = new RosettaReportCl(0);
            if (!reportViewModel.IsRosettaInstalled())
            {
                PetroVisualGroup.Visibility = Visibility.Collapsed;
                PetroVisualButton.Visibility = Visibility.Hidden;
            }
            else
            {
                PetroVisualGroup.Visibility = Visibility.Visible;
                PetroVisualButton.Visibility = Visibility.Visible;
                PetroVisualButton.SetCommandBinding(nameof(ReportViewModel.PetroVisualCommand), ReportViewModel.Instance);
            }

            // Visibility follows IntegrationsList, not the results list used to build the buttons
            // above.
            if (!IntegrationsViewModel.Instance.IntegrationsList.Any())
            {
                IntegrationGroup.Visibility = Visibility.Collapsed;
            }
            else
            {
                IntegrationGroup.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region RunIntegration
        /// <summary>
        /// A RosettaReportCl is started through StartRosetta(false) and stops here. An
        /// IntegrationCl is launched as a process, with empty strings in place of null or empty
        /// arguments and working folder. Any other type is ignored.
        /// </summary>
        private void RunIntegration(IIntegration pIntegration)
        {
            RosettaReportCl rep = pIntegration as RosettaReportCl;
            if (rep != null)
            {
                rep.StartRosetta(false);
                return;
            }

            IntegrationCl integration = pIntegration as IntegrationCl;
            if (integration != null)
            {
                var runInfo = new ProcessStartInfo
                {
                    Arguments = string.IsNullOrEmpty(integration.CmdArgs) ? string.Empty : integration.CmdArgs,
                    FileName = integration.Executable,
                    WorkingDirectory = string.IsNullOrEmpty(integration.RuntimeFolder) ? string.Empty : integration.RuntimeFolder
                };

                try
                {
                    // The current process's environment variable is set first, so the started
                    // process inherits the integration's arguments. Null arguments remove the
                    // variable.
                    Environment.SetEnvironmentVariable("PHDwinCmdArgs", integration.CmdArgs);

                    Process.Start(runInfo);
                }
                catch (Exception ex)
                {
                    // Any launch failure, such as a missing executable or bad folder, is shown as
                    // a detailed error dialog rather than thrown.
                    DialogService.Instance.ShowDetailedError("Failed to start the " + integration.Label + " integration." + Environment.NewLine +
                        ex.Message + Environment.NewLine + "Check the integration setup, or contact technical support. ", "Failed to start.",
                        "Close", "Failed to start the selected integration.");
                }
            }
        }
        #endregion
        #region Refresh()
        /// <summary>
        /// Clears the cached scenarios before refreshing them so they are reloaded. It then
        /// rebuilds the lists, phase errors, forms grid and case-product links, and fires
        /// VM_LoadCase with the current case id to reload the case.
        /// </summary>
        public void RefreshAfterMerge()
        {
            ScenarioManagerData.Instance.Scenarios = null;
            ScenarioManagerData.Instance.RefreshData();

            PrepareLists(); // reload user,case, Scenario, Project
            BuildPhaseErrorList(); // refresh phase errors.sure that new labels are built
            ViewFormsViewModel.Instance.Load(); // refresh Grid
            CorpProductViewModel.Instance.Load();// refresh the link between Case and Product
            CurrentCaseCl.Instance.ForceRefresh = true;// force the reload of the list of element valid per case according to the selected user option
            EventMgr.Fire("VM_LoadCase", this, new EventManager.PhdEventArgs<string>("Case Changing", CurrentCaseCl.Instance.CaseId));
        }
        #endregion
        #region Retrieve Complete Case Data.
        /// <summary>
        /// Retrieve Complete Case Data.
        /// Used to populate the project, case, scenario drop downs.
        /// </summary>
        public void PrepareLists()
        {
            // Skips all data loading in the designer.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            try
            {
                // Both loading counters go up here and down in finally, so they stay balanced even
                // when a load step throws.
                CurrentUserClass.IncrementLoading();
                CaseScenarioCl.IncrementLoading();
                CurrCase = CurrentCaseCl.Instance;
                CurrentUser = CurrentUserClass.Instance;

                UpdateProjectBox();
                FiscalModelsClassViewModel.ClearInstance();
                GasEnergyPriceCl.Clear();
                SearchableFormsViewModel.Instance.LoadData();
                SearchableViewsViewModel.Instance.LoadData();
                ModelPhaseConfigurationViewModel.Clear();
                CorpConventionViewModel.Instance.LoadData();
                CorpIdCodesViewModel.Instance.Load();

                if (CaseFieldsViewModel.IsInitialized)
                {
                    CaseFieldsViewModel.Instance.Load();
                }

                // The case list is refreshed only when no project scenario load is in progress.
                if (ProjectScenarioCl.Loading < 1)
                {
                  EventMgr.Fire("RefreshCaselist", this, new EventManager.PhdEventArgs<string>("Scenario Changed", CurrentUser.ScenarioId));
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown; every step after the failing one is skipped
                // for this call.
                LogCl.Instance.GuiLogError(e.ExceptionInfo());
            }
            finally
            {
                CurrentUserClass.DecrementLoading();
                CaseScenarioCl.DecrementLoading();
                // Resetting _loggingIn to 0 makes a later login cancel show the window again
                // instead of closing it.
                _loggingIn = 0;
            }
        }

        /// <summary>
        /// Sets the active project to the user's project when its id is above 0, or else to the
        /// first project. For example, user project 0 with projects [5, 8] makes 5 active. If
        /// Projects is null it returns early and the scenario box is not updated.
        /// </summary>
        private void UpdateProjectBox()
        {
            if (ProjectPropertiesViewModel.Instance.Projects == null)
            {
                return;
            }

            ProjectPropertiesViewModel.Instance.Refresh();
            Projects = ProjectPropertiesViewModel.Instance.Projects;

            if (CurrentUser.ProjectId > 0)
            {
                ProjectPropertiesViewModel.Instance.SetActiveProject(CurrentUser.ProjectId);
            }

            // This fallback applies whenever no project is active after the step above, whether or
            // not the user had a project id.
            if (ProjectPropertiesViewModel.Instance.ActiveProject == null && ProjectPropertiesViewModel.Instance.Projects.Count > 0)
            {
                ProjectPropertiesViewModel.Instance.SetActiveProject(ProjectPropertiesViewModel.Instance.Projects.First().ProjectId);
            }

            // The scenario box is updated only after the active project has been settled.
            UpdateScenarioBox();
        }
        #endregion
    }
}
