/*
 * Builds the main ribbon window and hosts its handlers for graph, scenario and list events. The
 * constructor runs in a fixed order: it sets up commands, registry keys, logging and preferences,
 * then reads the command line, creates the layout and markup, and registers each handler under a
 * named local event. It finishes by logging in. After that, the named events drive the rest.
 * Scenario handlers keep the economics engine's open case and scenario in step with the current
 * user's scenario, and they close the window when the engine can't close or open a scenario.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Infragistics.Windows.Ribbon;
using Microsoft.Win32;
using PRIVARA.Common;
using PRIVARA.Common.Events;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.Controls;
using PRIVARA.Controls.Classes;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.Graphics;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.UiCore.Interfaces;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.Reports;
using PRIVARA.ViewModels.ScenarioManager;
using PRIVARA.ViewModels.ViewModels;
using Windows = Infragistics.Windows;

namespace PRIVARA.PHDWin {
	public partial class MainWindow : XamRibbonWindow, IMainWindow, IReloadCase, IGraphLoader, IDockParent,
		IDisposable, INotifyPropertyChanged, IDialogMainWindow, IMainWindowCaseList {
		private readonly Dictionary<Windows.DockManager.InitialPaneLocation, List<string>> _cachedViewTabs =
			new Dictionary<Windows.DockManager.InitialPaneLocation, List<string>>();

		private readonly List<Tuple<string, Windows.DockManager.ContentPane>> _missingForms =
			new List<Tuple<string, Windows.DockManager.ContentPane>>();

		private Thickness _lockPadding = new Thickness(4.0, 0.0, 0.0, 0.0);

		private Thickness _lockCollapsedPadding = new Thickness(0.0);

		private readonly System.Windows.Forms.NotifyIcon _ni = new System.Windows.Forms.NotifyIcon();

		private int _loggingIn = 1;

		/// <summary>
		/// Phase warnings stay on unless the -NOPHASEWARN command-line argument clears this flag in
		/// the constructor.
		/// </summary>
		private bool checkPhase = true;

		public PhdEventArgs<string> Te = new PhdEventArgs<string>();

		private List<int> _selectedCases = new List<int>();

		/// <summary>
		/// The order of steps matters. Registry keys, logging and preferences are prepared before
		/// anything reads them, and the layout exists before the markup and the handlers touch
		/// named elements. Login runs last, after every event registration.
		/// </summary>
		public MainWindow() {
			DataContext = this;
			this.ChangeTabToHomeCommand = new RoutedCommand("ChangeTabToHomeCommand", typeof(Button));
			base.CommandBindings.Add(
				new CommandBinding(this.ChangeTabToHomeCommand, this.SelectHomeTabExecuted));

			this.CheckForRegistryKeys();
			this.InitializeLogging();
			Preferences.Load();
			ReportViewModel.Instance.DefinitionCustomizationString = Preferences.Instance.ReportDefinitionCustomizations;
			this.ImportCommand = new DelegateCommand(ImportExecute, ImportCanExecute);
			this.ChangeDatabaseCommand = new DelegateCommand(ChangeDatabaseExecute, ChangeDatabaseCanExecute);
			this.TransferCommand = new DelegateCommand(TransferExecute, TransferCanExecute);
			this.RunIntegrationCommand = new DelegateCommand<IIntegration>(RunIntegration);
			this.InitializeHelpFileLocation();
			_ = EventSpyCl.Instance;
			EventMgr = PhdEventMgrCl.EventManager;
			var dictionary = new Dictionary<string, string>();
			string[] commandLineArgs = Environment.GetCommandLineArgs();
			// Arguments are read in pairs, so the loop steps by two from index 1 and skips the
			// executable path at index 0. A name that doesn't start with "-" takes the next
			// argument as its value, or an empty string when it is last. A dash argument is stored
			// with an empty value.
			for (var i = 1; i < commandLineArgs.Length; i += 2) {
				if (commandLineArgs.Length >= i) {
					if (!commandLineArgs[i].StartsWith("-")) {
						dictionary.Add(commandLineArgs[i],
							i + 1 < commandLineArgs.Length ? commandLineArgs[i + 1] : string.Empty);
					}
					else {
						dictionary.Add(commandLineArgs[i], string.Empty);
					}
				}

				// The flag is compared without regard to case, but only at odd positions. For
				// example, "app.exe -nophasewarn" gives i = 1, which upper-cases to "-NOPHASEWARN"
				// and turns phase checking off.
				if (commandLineArgs[i].ToUpper() == "-NOPHASEWARN") {
					checkPhase = false;
				}
			}

			LclEvent = new localEventCl();
			// The named ribbon, dock and status bar elements are created before the markup is
			// loaded, so everything below can reach them.
			this.BuildLayout();
			this.InitializeComponent();
			base.LocationChanged += this.MainWindowLocationChanged;
			// Closing is wired to MainWindowClosing in MainWindow.xaml; wiring it here as well
			// would run the close-down twice.
			this._onEnterSingleUser = this.OnEnterSingleUser;
			LclEvent.addEventItem("EnterSingleUser", _onEnterSingleUser);
			this._onExitSingleUser = this.OnExitSingleUser;
			LclEvent.addEventItem("ExitSingleUser", _onExitSingleUser);
			this._onTransferLogin = this.OnTransferLogin;
			LclEvent.addEventItem("Transfer_ChangeDatabase", _onTransferLogin);
			this._onNetLicenseWarning = this.OnNetLicenseWarning;
			LclEvent.addEventItem("NetLicenseWarning", _onNetLicenseWarning);
			this._onNetLicenseShutdown = this.OnNetLicenseShutdown;
			LclEvent.addEventItem("NetLicenseShutdown", _onNetLicenseShutdown);
			this._onEcoEngineDown = this.OnEcoEngineDown;
			LclEvent.addEventItem("EcoEngineDown", _onEcoEngineDown);
			this._onGraphAddedToCase = this.OnGraphAddedToCase;
			LclEvent.addEventItem("Case_GraphAdded", _onGraphAddedToCase);
			this._onCaseChanged = this.OnCaseChanged;
			LclEvent.addEventItem("Case_Changed", _onCaseChanged);
			this._onFiscalModelTaxChanged = this.OnFiscalModelTaxesChanged;
			LclEvent.addEventItem("FMTaxChanged", _onFiscalModelTaxChanged);
			this._onCaseSaved = this.OnCaseSaved;
			LclEvent.addEventItem("Case_Saved", _onCaseSaved);
			this._onReloadForms = this.OnReloadForms;
			LclEvent.addEventItem("Case_ReloadForms", _onReloadForms);
			this._onCaseEndEdit = this.OnCaseEndEdit;
			LclEvent.addEventItem("Case_EndEdits", _onCaseEndEdit);
			this._onSortChanged = this.OnSortChanged;
			LclEvent.addEventItem("CaseListSort_Changing", _onSortChanged);
			this._onFilterChanged = this.OnFilterChanged;
			LclEvent.addEventItem("CaseListFilter_Changing", _onFilterChanged);
			this._onExportModel = this.OnExportModel;
			LclEvent.addEventItem(EventList.CashModel.Export, _onExportModel);
			this._onImportModel = this.OnImportModel;
			LclEvent.addEventItem(EventList.CashModel.Import, _onImportModel);
			this._onGridEditorChangesCompleted = this.OnGridEditorChangesCompleted;
			LclEvent.addEventItem("GridEditComplete", _onGridEditorChangesCompleted);
			this._onLoginAttempt = OnLoginAttempt;
			this._onLoginCancelled = this.OnLoginCancelled;
			this._onLoginFailed = this.OnLoginFailed;
			this._onLoginSuccess = this.OnLoginSuccess;
			LclEvent.addEventItem("Login_Attempt", _onLoginAttempt);
			LclEvent.addEventItem("Login_Cancelled", _onLoginCancelled);
			LclEvent.addEventItem("Login_Failed", _onLoginFailed);
			LclEvent.addEventItem("Login_Success", _onLoginSuccess);
			this._onCurrentUserChanged = this.OnCurrentUserChanged;
			this._onSaveCurrentUser = this.OnSaveCurrentUser;
			this._onCaseListSelectionChanged = this.OnCaseListSelectionChanged;
			this._onNewView = this.OnNewView;
			this._onViewRenamed = this.OnViewRenamed;
			this._onViewDeleted = this.OnViewDeleted;
			this._onAddingFormToview = this.OnOpenDocument;
			this._onAddingFormToview2 = this.OnDragDropOpenDocument;
			this._onActiveGraphChanged = this.OnActiveGraphChanged;
			this._onFormSaved = this.OnFormSaved;
			this._onReportRequested = this.OnReportRequested;
			this._onRibbonSelectionChanged = this.OnRibbonSelectionChanged;
			this._onMultiScenarioReportRequested = this.OnMultiScenarioReportRequested;
			this._onBatchReportRequested = this.OnBatchReportRequested;
			this._onRefreshUsed = this.OnRefreshUsed;
			this._onProjectChanged = this.OnProjectChanged;
			this._onScenarioChanged = this.OnScenarioChanged;
			this._onScenarioChanging = this.OnScenarioChanging;
			this._onProjectListChanged = this.OnProjectListChanged;
			this._onScenarioListChanged = this.OnScenarioListChanged;
			this._onGraphOrderChanged = this.OnGraphOrderChanged;
			this._onGraphRemoved = this.OnGraphRemoved;
			this._onStatVarListChanged = this.SetStatVarValues;
			this._onStatVarListRemoved = this.ResetSVForms;
			this._onReportRunningChanged = this.OnReportsRunningChanged;
			this._onRefreshAfterImport = this.OnRefreshAfterImport;
			LclEvent.addEventItem("Project_Changed", _onProjectChanged);
			LclEvent.addEventItem("Scenario_Changed", _onScenarioChanged);
			LclEvent.addEventItem("Scenario_Changing", _onScenarioChanging);
			LclEvent.addEventItem("ProjectListChanged", _onProjectListChanged);
			LclEvent.addEventItem("ScenarioListChanged", _onScenarioListChanged);
			LclEvent.addEventItem("GraphOrderChanged", _onGraphOrderChanged);
			LclEvent.addEventItem("GraphRemoved", _onGraphRemoved);
			LclEvent.addEventItem("RefreshUsed", _onRefreshUsed);
			LclEvent.addEventItem("Report.Requested", _onReportRequested);
			LclEvent.addEventItem("MultiScenarioReport.Requested", _onMultiScenarioReportRequested);
			LclEvent.addEventItem("BatchReport.Requested", _onBatchReportRequested);
			LclEvent.addEventItem("RibbonSelectionChanged", _onRibbonSelectionChanged);
			LclEvent.addEventItem("CurrentUser_Changed", _onCurrentUserChanged);
			LclEvent.addEventItem("CaseListSelection_Changed", _onCaseListSelectionChanged);
			LclEvent.addEventItem("CurrentUser.Save", _onSaveCurrentUser);
			LclEvent.addEventItem("New_View", _onNewView);
			LclEvent.addEventItem("View_Renamed", _onViewRenamed);
			LclEvent.addEventItem("View_Deleted", _onViewDeleted);
			LclEvent.addEventItem("Form_AddingToView", _onAddingFormToview);
			LclEvent.addEventItem("Form_AddingToView2", _onAddingFormToview2);
			LclEvent.addEventItem("ActiveGraph_Changed", _onActiveGraphChanged);
			LclEvent.addEventItem("StaticVariables_Loaded", _onStatVarListChanged);
			// Delegate.Combine with a null first operand returns the second delegate unchanged.
			// While _setTitle is still null, the field therefore ends up holding only
			// SetShowTitles.
			this._setTitle = (UpdateShowTitles)Delegate.Combine(this._setTitle, new UpdateShowTitles(this
				.SetShowTitles));
			LclEvent.addEventItem("updateShowTitles", _setTitle);
			LclEvent.addEventItem("NewForm_Saved", _onFormSaved);
			string value = PRIVARA.Common.Utilities.RegFunc.GetValue("Show Arrow Group");
			// The registry value is normalised before Convert.ToBoolean sees it, because that call
			// accepts only "True" or "False" (any case) and throws FormatException on "1". For
			// example, "1" becomes "TRUE" and the arrow group is shown. A missing value or "yes"
			// becomes "False" and the group is collapsed.
			if (string.IsNullOrEmpty(value)) {
				value = "False";
			}

			if (value.ToUpper() != "TRUE" && value.ToUpper() != "1") {
				value = "False";
			}
			else {
				value = "TRUE";
			}

			SegmentMoveGroup.Visibility = (Convert.ToBoolean(value) ? Visibility.Visible : Visibility.Collapsed);
			this.Login(false, true, false);
			var drawingBrush = Application.Current.FindResource("FavoriteIcon") as DrawingBrush;
			if (drawingBrush != null) {
				FavoriteButton.SmallImage = new DrawingImage(drawingBrush.Drawing);
			}

			ReportGroupComboBox.DropDownOpened += this.ReportGroupComboBox_OnDropDownOpened;
		}


		/// <summary>
		/// The Import command is disabled while a case deletion is running.
		/// </summary>
		private bool ImportCanExecute() {
			return !DeleteCasesWaitHandle.IsDeleteCasesRunning();
		}

		private void ImportExecute() {
			this.ImportCases();
		}

		/// <summary>
		/// Changing the database is blocked while a report runs.
		/// </summary>
		private bool ChangeDatabaseCanExecute() {
			return !ReportProgressTask.ReportRunning;
		}

		/// <summary>
		/// Steps run in this order: leave single-user input mode, then let the user save open
		/// forms. Declining that prompt stops the change. Next, restore the maximized layout, clear
		/// and close the case-list search, and end editing on the active pane so pending edits are
		/// committed before the case save check.
		/// </summary>
		private void ChangeDatabaseExecute() {
			if (ViewManager.InDatabaseMode) {
				this.ExitSingleUserInputMode();
			}

			if (!ViewManager.PromptToSaveAllForms(true)) {
				return;
			}

			if (InMaximizedState) {
				this.ResetMaximizedState();
			}

			ucCaseList.ClearSearch();
			ucCaseList.CloseSearch();
			this.EndEditModeOnActiveForm(Dm.ActivePane);
			// In the save-check callback, Yes saves the current case and Cancel stops here. Any
			// other answer goes on without saving. In both the Yes and the other-answer paths, the
			// case-list sort order is persisted and the current user is saved before logging in
			// again.
			CaseUtilities.Instance.CheckForSave((PrivaraDialogResults result) => {
				if (result != PrivaraDialogResults.Yes) {
					if (result == PrivaraDialogResults.Cancel) {
						return;
					}
				}
				else {
					CurrentCaseCl.Instance.Save(false, false, true);
				}

				CurrentCaseCl.Instance.EventMgr.Fire("CaseList_SortOrderPersistsCurrent", this,
					new PhdEventArgs<string>("CaseList_SortOrderPersistsCurrent"));
				UserUserCl.SaveCurrentUser(CurrentUserClass.Instance);
				this.Login(true, false, true);
			}, true);
		}

		/// <summary>
		/// OpenSubKey returns null when a key is absent, and each missing key is then created. The
		/// current-user keys are created outside any try block.
		/// </summary>
		private void CheckForRegistryKeys() {
			if (Registry.CurrentUser.OpenSubKey("SOFTWARE\\PRIVARA Consultants\\PHD", true) == null) {
				Registry.CurrentUser.CreateSubKey("SOFTWARE\\PRIVARA Consultants\\PHD");
			}

			if (Registry.CurrentUser.OpenSubKey("Software\\PRIVARA Consultants\\PHDwin", true) == null) {
				Registry.CurrentUser.CreateSubKey("Software\\PRIVARA Consultants\\PHDwin");
			}

			// Opening local-machine keys for writing usually needs administrator rights and throws
			// without them. The empty catch lets startup go on without those keys.
			try {
				if (Registry.LocalMachine.OpenSubKey("SOFTWARE\\PRIVARA Consultants\\PHD", true) == null) {
					Registry.LocalMachine.CreateSubKey("SOFTWARE\\PRIVARA Consultants\\PHD");
				}

				if (Registry.LocalMachine.OpenSubKey("Software\\PRIVARA Consultants\\PHDwin", true) == null) {
					Registry.LocalMachine.CreateSubKey("Software\\PRIVARA Consultants\\PHDwin");
				}
			}
			catch {
			}
		}

		/// <summary>
		/// Every move of the window fires Layout_Updated.
		/// </summary>
		private void MainWindowLocationChanged(object sender, EventArgs e) {
			EventMgr.Fire("Layout_Updated", this, new PhdEventArgs<string>("Frame Layout Updated", string.Empty));
		}

		/// <summary>
		/// The finalizer disposes the local event registrations if they were created.
		/// </summary>
		~MainWindow() {
			if (LclEvent != null) {
				LclEvent.Dispose();
			}
		}

		/// <summary>
		/// Shows the busy cursor while the graph list reloads. Panes in view that no longer resolve
		/// to a graph get the "Undefined Graph" placeholder. The active graph is then restored by
		/// its id, or 0 when there was none. The finally block resets the cursor even if a step
		/// throws.
		/// </summary>
		private bool OnGraphOrderChanged(object arg1, PhdEventArgs<string> arg2) {
			try {
				MouseManager.SetCursor(true);
				if (GraphList.SearchableViewModel != null) {
					GraphList.SearchableViewModel.LoadData();
				}

				GraphList.SearchableView.RefreshUsed();
				int num = GraphManager.ActiveGraph != null ? GraphManager.ActiveGraph.GraphId : 0;
				var enumerable = (from x in ViewManager.PanesInView
					where x.AddedType == FormTypeEnum.Graph
					select x).ToList<DockablePane>();
				foreach (DockablePane dockablePane in enumerable) {
					Windows.DockManager.ContentPane pane = dockablePane.Pane;
					// A pane gets the placeholder only when no graph resolves from it and its
					// header isn't already a string containing "Undefined Graph". A non-string
					// header therefore always gets the placeholder, and a pane that already shows
					// it is left as it is.
					if (GraphManager.GetGraphFromTabItem(pane) == null &&
					    (!(((HeaderedContentControl)pane).Header is string) ||
					     !((HeaderedContentControl)pane).Header.ToString().Contains("Undefined Graph"))) {
						ViewManager.SetEmptyGraph(pane, dockablePane.ControlId, "Undefined Graph");
					}
				}

				GraphManager.SetActiveGraph(num);
			}
			finally {
				MouseManager.SetCursor(false);
			}

			return false;
		}

		/// <summary>
		/// The event data can be an int graph id or a GraphStruc, and the handler returns true for
		/// either one or any other data. It returns false only when the id finds no graph or that
		/// graph has no window pane.
		/// </summary>
		private bool OnGraphRemoved(object arg1, PhdEventArgs<string> arg2) {
			if (arg2.Data is int) {
				int graphId = (int)arg2.Data;
				GraphViewModel graphViewModel =
					GraphManager.Graphs.FirstOrDefault(g => g.GraphId == graphId);
				if (graphViewModel == null) {
					return false;
				}

				Windows.DockManager.ContentPane windowContentPane = graphViewModel.WindowContentPane;
				if (windowContentPane == null) {
					return false;
				}

				// The graph's order is read before its tab is closed. That order is then used to
				// open a GraphDocumentInfo view into the same pane.
				int graphOrder = graphViewModel.GraphData.GraphOrder;
				GraphManager.OnGraphTabClosed(windowContentPane, false);
				GraphDocumentInfo view = new GraphDocumentInfo(graphOrder);
				this.OpenDocumentView(view, windowContentPane);
			}
			else if (arg2.Data is GraphStruc) {
				// Only the first product whose CorpProductId isn't 4 is removed from the products
				// to plot.
				PRIVARA.PhdSql.Tables.GraphProducts.GraphProductData graphProductData =
					((GraphStruc)arg2.Data).productList
					.FirstOrDefault(p => p.CorpProductId != 4);
				if (graphProductData != null) {
					GraphManager.RemoveProductFromProductsToPlot(graphProductData.CorpProductId);
				}
			}

			return true;
		}

		/// <summary>
		/// The &amp;&amp; short-circuits, so the engine is closed only for int data. The result of
		/// closing the engine is returned as the handler's result.
		/// </summary>
		private bool OnScenarioChanging(object sender, PhdEventArgs<string> ea) {
			return ea.Data is int && this.CloseEconomics();
		}

		/// <summary>
		/// Returns the outcome of the last close attempted, or false when nothing was open. For
		/// example, if the case closes but the scenario fails, the result is false, the error is
		/// logged and the window closes.
		/// </summary>
		private bool CloseEconomics() {
			bool result = false;
			// The case is closed only outside single-user mode and only when the engine has both
			// an interactive case and a scenario. It is closed against the current user's scenario
			// id.
			if (!InSingleUser && CaseEco.Instance.InteractiveCase > 0 &&
			    CaseEco.Instance.InteractiveScen > 0) {
				result = CaseEco.Instance.CloseCase(CaseEco.Instance.InteractiveCase,
					CurrentUserClass.Instance.ScenarioId, 0);
				if (!result) {
					LogCl.Instance.GuiLogError(
						string.Concat(new[]
						{
							"Error Closing Case in ecoengine. ",
							Environment.NewLine,
							CaseEco.Instance.LastError
						}), true, LogSubsysEnum.GUI, LogLevelEnum.Info);
				}
			}

			if (CaseEco.Instance.InteractiveScen > 0) {
				result = CaseEco.Instance.CloseScenario(CaseEco.Instance.InteractiveScen);
				if (!result) {
					LogCl.Instance.GuiLogError(
						string.Concat(new[]
						{
							"Error Closing Scenario in ecoengine. ", Environment.NewLine,
							CaseEco.Instance.LastError
						}), true, LogSubsysEnum.GUI, LogLevelEnum.Info);
					base.Close();
				}
			}

			return result;
		}

		/// <summary>
		/// Non-int event data is ignored. After CloseEconomics runs, the scenario is reopened only
		/// outside single-user mode and only when the engine's scenario differs from the user's.
		/// </summary>
		private bool OnScenarioChanged(object sender, PhdEventArgs<string> ea) {
			if (!(ea.Data is int)) {
				return false;
			}

			this.CloseEconomics();
			if (!InSingleUser &&
			    CaseEco.Instance.InteractiveScen != CurrentUserClass.Instance.ScenarioId) {
				if (CaseEco.Instance.InteractiveScen > 0 &&
				    !CaseEco.Instance.CloseScenario(CaseEco.Instance.InteractiveScen)) {
					LogCl.Instance.GuiLogError(
						string.Concat(new[]
						{
							"Error Closing Scenario in ecoengine. ", Environment.NewLine,
							CaseEco.Instance.LastError
						}), true, LogSubsysEnum.GUI, LogLevelEnum.Info);
					base.Close();
				}

				// When opening fails, a scenario that is still valid is treated as an engine error
				// and closes the window. An invalid scenario instead removes the user's row for
				// this database and falls back to the default scenario id, and the handler returns
				// without refreshing the case list.
				if (!CaseEco.Instance.OpenScenario(CurrentUserClass.Instance.ScenarioId, true)) {
					if (CorpScenarioClass.CorpScenarioClassInstance.validScenario(CurrentUserClass.Instance
						    .ScenarioId)) {
						LogCl.Instance.GuiLogError(
							string.Concat(new[]
							{
								"Error opening Scenario in ecoengine. ", Environment.NewLine,
								CaseEco.Instance.LastError
							}), true, LogSubsysEnum.GUI, LogLevelEnum.Info);
						base.Close();
					}
					else {
						CorpScenarioClass.CorpScenarioClassInstance.DeleteUserRow(CurrentUserClass.Instance
							.DatabaseName);
						CurrentUserClass.Instance.ScenarioId =
							CorpScenarioClass.CorpScenarioClassInstance.getDefaultScenarioId();
						return false;
					}
				}
			}

			// When the scenario is in step with the engine, the case list is refreshed with the
			// user's scenario id. The handler returns false on every path.
			EventMgr.Fire("RefreshCaselist", this, new PhdEventArgs<string>("Scenario Changed", CurrentUserClass.Instance.ScenarioId));
			return false;
		}

		private bool OnScenarioListChanged(object sender, PhdEventArgs<string> ea) {
			// Changes raised from the import center also reload GUIDs, products and lists before
			// the common reloads. After those reloads, phase validation is deferred.
			if (ea.SenderLabel.Contains(ImportCenterTitle)) {
				UpdateGuidList.readGuids();
				CorpProductViewModel.Instance.Load();
				PrepareLists();
			}

			ScenarioManagerData.Instance.Load();
			UpdateProjectBox();
			CaseFieldsViewModel.Instance.Load();
			ModelPhaseConfigurationViewModel.Instance.Load();
			CorpConventionViewModel.Instance.Load();
			if (ea.SenderLabel.Contains(ImportCenterTitle)) {
				delayPhaseValidation = true;
			}

			return false;
		}

		private bool OnProjectListChanged(object sender, PhdEventArgs<string> ea) {
			this.UpdateProjects();
			return false;
		}

		private void UpdateProjects() {
			ProjectPropertiesViewModel.Instance.Refresh();
			this.UpdateProjectBox();
		}

		/// <summary>
		/// Graphs are tracked by ControlId and all other forms by FormsXamlId when usage is
		/// refreshed. Event data other than ViewContentCl is ignored.
		/// </summary>
		private void OnRefreshUsed(object arg1, PhdEventArgs<string> e) {
			if (e.Data is ViewContentCl view) {
				this.RefreshUsed(view.FormType,
					view.FormType == FormTypeEnum.Graph ? view.ControlId : view.FormsXamlId);
			}
		}

		/// <summary>
		/// Each list is refreshed only when its searchable view model exists.
		/// </summary>
		private void RefreshLists() {
			if (FormsList.SearchableViewModel != null) {
				FormsList.SearchableView.RefreshUsed();
			}

			if (GraphList.SearchableViewModel != null) {
				GraphList.SearchableView.RefreshUsed();
			}
		}

		/// <summary>
		/// Runs once the window has loaded. It registers the four side docks with the view manager
		/// and connects the dialog service to this window.
		/// CommandManager.InvalidateRequerySuggested asks WPF to re-check command availability now
		/// that the window is ready.
		/// </summary>
		private void OnMainWindowLoaded(object sender, RoutedEventArgs e) {
			UserInterfaceEvents.Load();
			ViewManager.AddSidePane(CaseListDock);
			ViewManager.AddSidePane(FormsDock);
			ViewManager.AddSidePane(GraphsDock);
			ViewManager.AddSidePane(ForecastPaneDock);
			this.InitializeTaskbarDescription();
			this.LoadApplicationSettings();
			DialogService.Instance.ControlFactory = new DialogControlFactory(this);
			DialogService.Instance.LightBoxStackPopulated += this.InstanceLightBoxStackPopulated;
			DialogService.Instance.LightBoxStackEmpty += this.InstanceLightBoxStackEmpty;
			CommandManager.InvalidateRequerySuggested();
			GraphManager.InitializeEvents(this);
		}

		private void OnCasesListVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e) {
			// The pattern matches only a boxed true, so a null or false value is ignored. Focus
			// setup is queued at ApplicationIdle so it runs after the now-visible list has been
			// laid out.
			if (e.NewValue is true) {
				base.Dispatcher.BeginInvoke(new Action(delegate { this.InitializeKeyboardFocus(); }),
					DispatcherPriority.ApplicationIdle);
			}
		}
	}
}
