/*
 * Handles ribbon and menu events for the main window: switching single-user edit mode, opening
 * help and tutorial URLs, showing the logging and about dialogs, and keeping the multi-scenario
 * report flag in step with the report, group, scenario and case selections. The case list dock can
 * be lent out through GetCaseList and handed back through SetCaseList, and two fields keep its pin
 * state across the loan. Several drop-down handlers give their popups automation IDs when they
 * open. The report group drop-down scrolls to its selected item the first time it gets focus. The
 * help file is looked for in a subfolder first, then in the working directory.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Linq;
using System.IO;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using Infragistics.Controls.Menus;
using Infragistics.Windows.Ribbon;
using System.Windows.Interop;
using PRIVARA.Common;
using HelpProvider = PRIVARA.Common.HelpProvider;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.ViewModels;
using System.Diagnostics;
using Infragistics.Windows.Editors;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using Infragistics.Windows.Controls;
using Infragistics.Controls.Schedules;
using PRIVARA.Controls;
using PRIVARA.Utilities.Extensions;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.Controls.Windows;
using PRIVARA.Graphics.Projections;
using PRIVARA.Graphics;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Reports;
using PRIVARA.Constants;

#endregion

namespace PRIVARA.PHDWin
{
    public partial class MainWindow : IMainWindow
    {
        #region Event Handling
        /// <summary>
        /// Acts only on ButtonTools whose ribbon location is Ribbon. For the one named
        /// AutofitButtonExp, it gives the template's ResizeTarget grid a 2-pixel right margin.
        /// </summary>
        private void OnForceExpButtonLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is ButtonTool)) return;
            var bTool = (ButtonTool)sender;
            if (XamRibbon.GetLocation(bTool) != ToolLocation.Ribbon) return;
            var g = bTool.GetDescendantByName("ResizeTarget");
            if (g is Grid)
            {
                var grid = g as Grid;
                if (bTool.Name == "AutofitButtonExp") grid.Margin = new Thickness(0.0, 0.0, 2.0, 0.0);
            }
        }

        private void OnTestingRibbonGroupLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void OnDebugMemoryButtonClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Picks the direction from the current ViewManager state. The button label is set
        /// separately by ToggleDatabaseModeButtonState.
        /// </summary>
        private void OnToggleDatabaseModeButtonClick(object sender, RoutedEventArgs e)
        {
            if (ViewManager.InDatabaseMode) ExitSingleUserInputMode();
            else EnterSingleUserInputMode();
        }

        private void ToggleDatabaseModeButtonState()
        {
            SingleUserModeButton.Content = ViewManager.InDatabaseMode ? "Exit Edit Mode" : "Enter Edit Mode";
        }

        private void OpenTechSupportEmailClick(object sender, RoutedEventArgs e)
        {
            OpenWebpage(UIResources.LaunchHelpEmailUrl);
        }

        /// <summary>
        /// Reads the URL from the sender's Tag. Hyperlink is a content element, not a
        /// FrameworkElement, so it needs its own branch. Any other sender, or a Tag that isn't a
        /// string, leaves url null, and OpenWebpage then does nothing.
        /// </summary>
        private void OpenTutorialClick(object sender, RoutedEventArgs e)
        {
            string url = null;

            if (sender is FrameworkElement) {
                url = ((FrameworkElement)sender).Tag as string;
            }
            else if (sender is Hyperlink) {
                url = ((Hyperlink)sender).Tag as string;
            }

            OpenWebpage(url);
        }

        /// <summary>
        /// A null or empty URL is ignored. The URL goes to Process.Start, and any exception it
        /// throws is caught and shown to the user as a message box.
        /// </summary>
        private void OpenWebpage(string url)
        {
            if (string.IsNullOrEmpty(url))
                return;

            try {
                Process.Start(url);
            }
            catch {
                DialogService.Instance.ShowMessage("There was an error opening the URL: " + url, "URL Error");
            }
        }

        private void LoggingBtn_Click(object sender, RoutedEventArgs e)
        {
            var logDlg = new UcLogging();
            DialogService.Instance.ShowNonPersistant(logDlg, logDlg.Title);
        }

        private void AboutPhdwinClick(object sender, RoutedEventArgs e)
        {
            UcAbout.ShowAboutDialog();
        }

        /// <summary>
        /// StoredCaseListPinStatus makes sure the original pin state is saved only once per loan.
        /// Without it, a second call would overwrite the saved state with the false that was just
        /// set.
        /// </summary>
        public void CollapseCaseList()
        {
            if (!StoredCaseListPinStatus) {
                CaseListPinStatus = CaseListDock.IsPinned;
                StoredCaseListPinStatus = true;
            }
            CaseListDock.IsPinned = false;
        }

        /// <summary>
        /// The same one-time pin capture as CollapseCaseList. A placeholder Rectangle replaces the
        /// dock content so ucCaseList leaves its WPF parent and can be hosted elsewhere. Undo this
        /// with SetCaseList.
        /// </summary>
        public FrameworkElement GetCaseList()
        {
            if (!StoredCaseListPinStatus) {
                CaseListPinStatus = CaseListDock.IsPinned;
                StoredCaseListPinStatus = true;
            }
            CaseListDock.IsPinned = false;
            CaseListDock.Content = new System.Windows.Shapes.Rectangle();
            return ucCaseList;
        }

        /// <summary>
        /// Puts the element back, restores the saved pin state, and clears the stored flag so the
        /// next CollapseCaseList or GetCaseList captures the state afresh.
        /// </summary>
        public void SetCaseList(FrameworkElement pCaseList)
        {
            CaseListDock.Content = pCaseList;
            CaseListDock.IsPinned = CaseListPinStatus;
            StoredCaseListPinStatus = false;
        }

        /// <summary>
        /// Resolves from the current directory, not the executable's folder. For a working
        /// directory D, it tries D\folder\file and then D\file, and registers the path only if that
        /// file exists. Failures in the first two steps just null the path; only a failure while
        /// registering is logged.
        /// </summary>
        private void InitializeHelpFileLocation()
        {
            string categoryFolderPath;
            string applicationDirectory = Directory.GetCurrentDirectory();
            string defaultHelpFileName = Path.GetFileName(MainWindow.defaultHelpFileName);
            
            // Look in subfolder first
            try {
                categoryFolderPath = Path.Combine(applicationDirectory, defaultHelpFileFolder);
                if (Directory.Exists(categoryFolderPath))
                    categoryFolderPath = Path.Combine(categoryFolderPath, defaultHelpFileName);
                else
                    categoryFolderPath = null;
            }
            catch { categoryFolderPath = null; }

            // Else look in application folder directly
            try {
                // Also falls back when the subfolder exists but doesn't hold the file.
                if (string.IsNullOrEmpty(categoryFolderPath) || !File.Exists(categoryFolderPath))
                    categoryFolderPath = Path.Combine(applicationDirectory, defaultHelpFileName);
            }
            catch { categoryFolderPath = null; }

            try {
                if (!string.IsNullOrEmpty(categoryFolderPath) && File.Exists(categoryFolderPath))
                    HelpProvider.Help.SetFilename(this, categoryFolderPath);
            }
            catch (Exception ex) { LogCl.Instance.GuiLogError(ex); }
        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// Returns false only when the case has unsaved changes and the user picks Cancel in the
        /// save prompt. A clean case, or any other answer, lets the caller go on.
        /// </summary>
        private bool PromptToSaveCase(string message = null)
        {
            if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
            {
                var result = CurrentCaseCl.Instance.RequestSave(true, message);
                if (result == SaveActions.Cancel) return false;
            }
            return true;
        }

        /// <summary>
        /// Floating dock windows stay hidden while the main loader runs; OnMainLoaderCompleted
        /// shows them again.
        /// </summary>
        private void OnMainLoaderStarted(object sender, EventArgs e)
        {
            Dm.FloatingWindowVisibility = FloatingWindowVisibility.Hidden;
        }

        private void OnMainLoaderCompleted(object sender, EventArgs e)
        {
            Dm.FloatingWindowVisibility = FloatingWindowVisibility.Visible;
        }

        public void ShowFatalError(string message)
        {
            App.ShutDownApplication(message, "Terminating Error");
        }
        #endregion

        private void OnReportGroupComboBoxLoaded(object sender, RoutedEventArgs e)
        {
            InitializeCustomRibbonControl(sender, e);

            // ReportGroup has Isuserenabled=false so report state isnt forced on load
            // call it here to save refactoring becasue it is also called by a change in selecteditem
            UpdateMultiScenarioReportState();
        }

        #region Scenario ComboBox
        /// <summary>
        /// Marks the double click as handled so it goes no further up the element tree.
        /// </summary>
        private void ApplicationMenu_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The popup is found by the template part name "Popup". A box whose template lacks that
        /// part is left untagged.
        /// </summary>
        private void ScenarioBox_DropDownOpened(object sender, EventArgs e)
        {
            var box = sender as RibbonComboBox;
            if (box == null) return;
            var popUp = box.Template.FindName("Popup", box) as System.Windows.Controls.Primitives.Popup;
            if (popUp == null) return;
            popUp.SetValue(AutomationProperties.AutomationIdProperty, "Homemenu2");
        }
        #endregion

        #region Pop menu modification

        /// <summary>
        /// Ignores selection changes raised while GraphManager is filling the product list itself.
        /// Otherwise it resets the cached deck and segment indexes and the selected segment's deck
        /// index to 0, refreshes the hot points, and clears the segment locks.
        /// </summary>
        private void GraphProductsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (GraphManager.UpdatingRibbonProductsList) return;
            GraphManager.CachedDeckIndex = 0;
            GraphManager.CachedSegmentIndex = 0;
            if (ForecastEditorViewModel.Instance.SelectedSegment != null)
            {
                ForecastEditorViewModel.Instance.SelectedSegment.SelectedDeckIndex = 0;
                GraphManager.UpdateFlexChartHotPoints();
            }
            GraphManager.ClearSegmentLocks(true);
        }

        private void SortBox_DropDownOpened(object sender, EventArgs e)
        {
            var box = sender as RibbonComboBox;
            if (box == null) return;
            var popUp = box.Template.FindName("Popup", box) as System.Windows.Controls.Primitives.Popup;
            if (popUp == null) return;
            popUp.SetValue(AutomationProperties.AutomationIdProperty, "Homemenu4");
        }

        private void FilterBox_DropDownOpened(object sender, EventArgs e)
        {
            var box = sender as RibbonComboBox;
            if (box == null) return;
            var popup = box.Template.FindName("Popup", box) as System.Windows.Controls.Primitives.Popup;
            if (popup == null) return;
            popup.SetValue(AutomationProperties.AutomationIdProperty, "Homemenu6");
        }

        private void OnReportStatesOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateMultiScenarioReportState();
        }

        /// <summary>
        /// CSV reports skip the first check. For example, a non-CSV report with AllowMultiScenario
        /// 0 gives false. A report with AllowMultiScenario 1, group option 1, 3 selected cases and
        /// 2 scenarios gives true; with only 1 scenario it gives false.
        /// </summary>
        private void UpdateMultiScenarioReportState()
        {
            var selectedOption = ReportDefinitionComboBox.SelectedItem as OptionViewModel;
            if (selectedOption == null) return;

            var report = ReportDefinitionData.Instance.GetDefinition(selectedOption.Value);
            if (report != null && report.ReportType != "CSV")
            {
                // A null SelectedGroupOption doesn't trip this test, because null == 2 is false.
                if (report.AllowMultiScenario < 1 ||
                    ReportViewModel.Instance.SelectedGroupOption?.Value == 2 ||
                    CaseListViewModel.Instance.SelectedCaseIds.Count < 1)
                {
                    ReportViewModel.Instance.CanRunMultiScenarioReport = false;
                    return;
                }
            }
            // Here a null group option counts as allowed, because null != 2 is true.
            if (selectedOption.Value == 2) ReportViewModel.Instance.CanRunMultiScenarioReport = false;
            else ReportViewModel.Instance.CanRunMultiScenarioReport =
                    Scenarios.Count > 1 &&
                    ReportViewModel.Instance.SelectedGroupOption?.Value != 2 &&
                    CaseListViewModel.Instance.SelectedCaseIds.Count >= 1;
        }

        /// <summary>
        /// Hooks the handler each time the drop-down opens. The handler unhooks itself on its first
        /// focus, so it runs once per hook.
        /// </summary>
        private void ReportGroupComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            var scrollViewer = ReportGroupComboBox.Template.FindName("DropDownScrollViewer", ReportGroupComboBox) as ScrollViewer;
            if (scrollViewer != null)
                scrollViewer.GotFocus += sv_gotfocus;
        }

        /// <summary>
        /// Unsubscribes first, so later focus changes inside the open list don't keep scrolling it.
        /// It scrolls to the top and then brings the selected item into view. If no item is
        /// selected, the list stays at the top.
        /// </summary>
        private static void sv_gotfocus(object sender, RoutedEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null)
                return;

            scrollViewer.GotFocus -= sv_gotfocus;

            scrollViewer.ScrollToTop();

            var stackPanel = scrollViewer.Content as StackPanel;
            if (stackPanel == null)
                return;

            var selectedItem = stackPanel.Children.Cast<ComboBoxItem>().FirstOrDefault(x => x.IsSelected);
            selectedItem?.BringIntoView();
        }

        #endregion
    }
}
