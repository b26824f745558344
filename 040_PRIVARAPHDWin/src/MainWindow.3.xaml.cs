using Infragistics.Windows.Ribbon;
using Infragistics.Windows.DockManager;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.Graphics;
using PRIVARA.PhdSql.Tables;
using PRIVARA.UiCore.Helpers;
using PRIVARA.UiCore.Interfaces;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.UiCore.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Attributes;
using PRIVARA.Controls;
using PRIVARA.ViewModels.DataModels;
using PRIVARA.ViewModels.Enums;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.Preferences;
using PRIVARA.ViewModels.Reports;
using PRIVARA.ViewModels.ViewModels;
using PRIVARA.Resources.Properties;
using System.Collections.ObjectModel;
using System.Windows;
using PRIVARA.ViewModels.Base;
using PRIVARA.ViewModels.Events;
using LogCl = PRIVARA.Constants.LogCl;
using DataGrid = PRIVARA.Controls.DataGrid;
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

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow" /> class.
        /// </summary>
        public MainWindow()
        {
            // DataContext is set to the window before InitializeComponent, so XAML bindings to
            // window properties resolve on first load.
            DataContext = this;

            //Assign instances
            DocumentManager = DockPanesManager.Initialize(this);

            // The dock manager is initialized before InitializeComponent because docked panes
            // created by the XAML need it.
            InitializeComponent();

            Projects = TemplateManager.Instance.ProjectsCollection;

            //set title to valid LOGIN, if not, quit.
            if (!EnterValidLogin("MAIN INTERFACE"))
            {
                // After a failed login the user is asked whether to quit. Answering No lets the
                // constructor finish and the window carries on.
                var result = MessageBox.Show(UIResources.QuitApplicationTitle, UIResources.QuitApplicationCaption,
                    MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    Application.Current.Shutdown();
                }
            }

        }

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

                // The scenario box and the report buttons only get the running-report tooltip.
                // They are not disabled here.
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
