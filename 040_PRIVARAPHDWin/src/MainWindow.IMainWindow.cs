using Infragistics.Windows.Ribbon;
using Infragistics.Windows.DockManager;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.Graphics;
using PRIVARA.PhdSql.Tables;
using PRIVARA.UiCore.Interfaces;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.UiCore.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.Controls;
using PRIVARA.ViewModels.Enums;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.Preferences;
using PRIVARA.ViewModels.Reports;
using PRIVARA.ViewModels.ViewModels;
using PRIVARA.Resources.Properties;
using System.Collections.ObjectModel;
using System.Windows;
using LogCl = PRIVARA.Constants.LogCl;
using Binding = System.Windows.Data.Binding;
using Application = System.Windows.Application;
using ListBox = System.Windows.Controls.ListBox;

namespace PRIVARA.PHDWin
{
    /// <summary>
    /// The main interface for the 50 Yr Projection design-model
    /// </summary>
    public partial class MainWindow : XamRibbonWindow, IMainWindow, IReloadCase, IGraphLoader, IDockParent, IDialogMainWindow, IMainWindowCaseList
    {

        // The window is built by the one constructor in MainWindow.Constructor.cs, which also sets
        // the DataContext to the window before InitializeComponent, so XAML bindings to window
        // properties resolve on first load. Projects is filled by UpdateProjectBox.

        private void FilterBox_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The filter group selection is saved as soon as it changes.
            ReportViewModel.Instance.SaveGroupSelection(true);
        }

        protected bool Cancelled { get; set; } = false;

        #region IMainWindow implementation - Needed to support VM message handling

        /// <summary>
        /// Gets the login window
        /// </summary>
        public Window LoginScreen { get { return _loginScreen; } }

        /// <summary>
        /// Gets the DM
        /// </summary>
        public XamDockManager Dm { get { return XamDockManager1; } }

        /// <summary>
        /// Height of the template's second row, which the ribbon spans with the first: it grows to fit the ribbon.
        /// </summary>
        public GridLength RibbonHeight => GridLength.Auto;

        /// <summary>
        /// Gets or sets the flag indicating whether Scenario is enabled
        /// </summary>
        public bool ScenariosEnabled
        {
            // Besides returning a value, this getter enables or disables the case sort and filter
            // controls and sets their tooltips based on whether a report is running. Every read
            // refreshes that state.
            get
            {
                if (DatabaseTabHeader != null)
                {
                    // Tooltips are allowed on a disabled header so the user can still see why the
                    // database tab is locked during a report.
                    System.Windows.Controls.ToolTipService.SetShowOnDisabled(DatabaseTabHeader, true);
                    DatabaseTabHeader.IsEnabled = !ReportProgressTask.ReportRunning;
                    DatabaseTabHeader.ToolTip = ReportProgressTask.ReportRunning ? UIResources.ReportRunningDisabled : null;
                }

                if (SortBox != null)
                {
                    SortBox.IsEnabled = !ReportProgressTask.ReportRunning;
                    SortBox.SetValue(RibbonOverride.ScreenToolTipProperty, ReportProgressTask.ReportRunning ? UIResources.ReportRunningDisabled : UIResources.SortBoxDesc);
                }

                if (SortCasesButton != null)
                {
                    SortCasesButton.IsEnabled = !ReportProgressTask.ReportRunning;
                    SortCasesButton.SetValue(RibbonOverride.ScreenToolTipProperty, ReportProgressTask.ReportRunning ? UIResources.ReportRunningDisabled : UIResources.SortCasesTitleDesc);
                }

                if (FilterBox != null)
                {
                    FilterBox.IsEnabled = !ReportProgressTask.ReportRunning;
                    FilterBox.SetValue(RibbonOverride.ScreenToolTipProperty, ReportProgressTask.ReportRunning ? UIResources.ReportRunningDisabled : UIResources.FilterBoxDesc);
                }

                if (FilterCasesButton != null)
                {
                    FilterCasesButton.IsEnabled = !ReportProgressTask.ReportRunning;
                    FilterCasesButton.SetValue(RibbonOverride.ScreenToolTipProperty, ReportProgressTask.ReportRunning ? UIResources.ReportRunningDisabled : UIResources.FilterCasesTitleDesc);
                }

                // The scenario box and the report buttons only get the running-report tooltip here;
                // their IsEnabled is bound to this property (BuildLayout).
                if (ScenarioBox != null)
                {
                    ScenarioBox.SetValue(RibbonOverride.ScreenToolTipProperty, ReportProgressTask.ReportRunning ? UIResources.ReportRunningDisabled : UIResources.ScenarioBoxDesc);
                }

                if (MultiScenarioRunReportButton != null)
                {
                    MultiScenarioRunReportButton.SetValue(RibbonOverride.ScreenToolTipProperty, ReportProgressTask.ReportRunning ? UIResources.ReportRunningDisabled : UIResources.RunMultiReportDesc);
                }

                if (RunReportButton != null)
                {
                    RunReportButton.SetValue(RibbonOverride.ScreenToolTipProperty, ReportProgressTask.ReportRunning ? UIResources.ReportRunningDisabled : UIResources.RunReportDesc);
                }

                // Scenarios are enabled only while no report is running.
                return !ReportProgressTask.ReportRunning;
            }
        }
        protected ObservableCollection<PropertiesGridItem> Projects { get; set; }
        #endregion
    }
}
