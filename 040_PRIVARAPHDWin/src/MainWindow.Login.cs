/*
 * Takes the main ribbon window from a finished login to a usable database session. OnLoginSuccess
 * closes the login screen and, when _lvm is set, clears corporate-level caches. It then
 * reinitializes the sort, filter and scenario managers, loads products, and calls LoginSucceeded.
 * LoginSucceeded wires the ribbon commands once, loads lists and reports, collects phase
 * configuration errors and shows the window. Helpers fill the bound Scenarios collection from
 * ScenarioManagerData and pick the active scenario. A separate display step shows phase errors and
 * waits until the window is active. Registry values decide whether the log file is deleted at
 * start-up.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Caliburn.Micro;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Docking;
using Infragistics.Windows.Documents;
using Microsoft.Win32;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.Controls.Windows;
using PRIVARA.Converters;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.UiCore.Interfaces;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Flyout;
using PRIVARA.ViewModels.GridEditor;
using PRIVARA.ViewModels.GlobalEditor;
using PRIVARA.ViewModels.GroupEconomics;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.Reports;
using PRIVARA.ViewModels.ScenarioManager;
using PRIVARA.ViewModels.SortFilter;
using PRIVARA.ViewModels.ViewModels;

namespace PRIVARA.PHDWin
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : XamRibbonWindow, IMainWindow, IReloadCase, IGraphLoader, IDockParent, IDisposable, INotifyPropertyChanged, IDialogMainWindow, IMainWindowCaseList
	{
		/// <summary>
		/// Rebuilds the list, then picks the active scenario: the one whose Id matches the
		/// project's active CorpScenarioId, or the first loaded scenario when the project has none.
		/// If the project points at id 7 and no loaded scenario has Id 7, the first scenario is
		/// used and written back to the project through SetActiveScenario.
		/// </summary>
		private void UpdateScenarioBox()
		{
			UpdateScenariosList();
            InitializeScenarioBox();

            // This runs after the list is rebuilt, so the box still shows scenarios when no
            // project is open; only the selection is skipped.
            if (ProjectPropertiesViewModel.Instance.ActiveProject == null)
                return;

            // Scenarios is a copy of ScenarioManagerData.Instance.Scenarios made just above, so an
            // empty copy means there is nothing to select.
            if (!Scenarios.Any())
	            return;
			
            ScenarioViewModel activeScenario = null;
            //Populate the scenario
            if (ProjectPropertiesViewModel.Instance.ActiveScenario != null)
            {
	            var activeScenarioID = ProjectPropertiesViewModel.Instance.ActiveScenario.CorpScenarioId;
				activeScenario = ScenarioManagerData.Instance.Scenarios.FirstOrDefault(s => s.Id == activeScenarioID);
			}
            else
	            activeScenario = ScenarioManagerData.Instance.Scenarios.FirstOrDefault();


            // A null here means the project's stored scenario id matched no loaded scenario, or
            // the fallback found none.
            if (activeScenario == null)
            {
	            // First() throws on an empty sequence, so this check must come before it.
	            if (!ScenarioManagerData.Instance.Scenarios.Any())
		            return;

	            activeScenario = ScenarioManagerData.Instance.Scenarios.First();
	            ProjectPropertiesViewModel.Instance.SetActiveScenario(activeScenario.Id);
            }

            // The flag is true only while ActiveScenario is assigned here, so any code that checks
            // it can tell this refresh apart from other assignments.
            _updatingScenarios = true;
            ActiveScenario = activeScenario;
            _updatingScenarios = false;
        }

		/// <summary>
		/// Clears and refills the same collection instead of replacing it once it exists, so
		/// anything bound to that instance keeps receiving updates. The manager is initialized on
		/// demand before it is read.
		/// </summary>
		private void UpdateScenariosList()
		{
			if (Scenarios == null)
				Scenarios = new ObservableCollection<ScenarioViewModel>();
			else
				Scenarios.Clear();

			if (!ScenarioManagerData.Instance.Initialized)
				ScenarioManagerData.Instance.Initialize();

			foreach (ScenarioViewModel scenario in ScenarioManagerData.Instance.Scenarios)
			{
				Scenarios.Add(scenario);
			}
		}

		/// <summary>
		/// Runs once per window because of _commandsLoaded. Without the guard, every later login
		/// would add the Click handlers, the LclEvent registrations and the AnyUnitCaseCreated
		/// subscription again. The flag is set before the wiring, so a failure partway through is
		/// not retried.
		/// </summary>
		private void LoadCommands()
		{
			if (_commandsLoaded)
				return;

			LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.LoadCommands", new StackFrame(0, true).GetFileLineNumber(), "Start of LoadCommands");
			_commandsLoaded = true;

			CaseListViewModel.Instance.SearchCaseListCommand = new DelegateCommand(SearchCaseList);

			LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.LoginSucceeded", new StackFrame(0, true).GetFileLineNumber(), "Before NextCaseButton");
			NextCaseButton.Command = CurrentCaseCl.NextCase;
			PreviousCaseButton.Command = CurrentCaseCl.PrevCase;
			PreviousBookmarkButton.Command = CurrentCaseCl.PrevBookmark;
			NextBookmarkButton.Command = CurrentCaseCl.NextBookmark;
			CaseSaveToolBarButton.Command = CurrentCaseCl.SaveCase;
			CaseRestoreToolBarButton.Command = CurrentCaseCl.RestoreCase;

			LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.LoginSucceeded", new StackFrame(0, true).GetFileLineNumber(), "Before SearchButton");
			SearchButton.Command = CaseListViewModel.Instance.SearchCaseListCommand;



			// Every toolbar button that runs a command also takes keyboard focus when clicked,
			// through Button_Click.
			NextCaseButton.Click += Button_Click;
            PreviousCaseButton.Click += Button_Click;
            PreviousBookmarkButton.Click += Button_Click;
            NextBookmarkButton.Click += Button_Click;
            CaseSaveToolBarButton.Click += Button_Click;
            CaseRestoreToolBarButton.Click += Button_Click;
            SearchButton.Click += Button_Click;

			LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.LoginSucceeded", new StackFrame(0, true).GetFileLineNumber(), "Before ManageBookmarksButton");
			ManageBookmarksButton.Command = CaseListViewModel.Instance.OpenBookmarksCommand;
			InvertSelectionButton.Command = CaseListViewModel.Instance.InvertSelectionCommand;
			SelectActiveButton.Command = CaseListViewModel.Instance.SelectActiveCommand;
			RefreshButton.Command = CaseListViewModel.Instance.RefreshCommand;

			CaseRestoreToolBarButton.Command = CurrentCaseCl.RestoreCase;
			ClassificationCategoriesButton.Command = CorpClassificationsViewModel.Instance.EditClassificationsCommand;
			AddNewCaseButton.Command = CaseListViewModel.Instance.AddNewCaseCommand;
			// AddNewCaseCommand receives GroupTypesEnum.General as its parameter, so this button
			// creates general cases.
			AddNewCaseButton.CommandParameter = GroupTypesEnum.General;
			AddBookmarkButton.Command = CaseListViewModel.Instance.AddBookmarkCommand;
			RemoveBookmarkButton.Command = CaseListViewModel.Instance.RemoveBookmarkCommand;
			SortCasesButton.Command = SortManagerViewModel.Instance.AddNewSortFilterCommand;
			FilterCasesButton.Command = FilterManagerViewModel.Instance.AddNewSortFilterCommand;
			InitializeSortBox(SortBox);
			InitializeFilterBox(FilterBox);

			// Registers handlers for the named application events; the names must match the
			// strings used where these events are raised.
			LclEvent.addEventItem("Form_RefreshSV", _onStatVarListRemoved);
			LclEvent.addEventItem("ReportsRunningChanged", _onReportRunningChanged);
			LclEvent.addEventItem("RefreshAfterImport", _onRefreshAfterImport);

			CaseListViewModel.Instance.AnyUnitCaseCreated += AnyUnitCaseCreated;
			LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.LoginSucceeded", new StackFrame(0, true).GetFileLineNumber(), "End of LoadCommands");
		}


		/// <summary>
		/// Moves keyboard focus to the clicked control; a sender that is not a Control is ignored.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			var button = sender as Control;
			button?.Focus();
		}

		/// <summary>
		/// Opens the case settings side pane first, then hands the new case ids to
		/// GroupEconomicsViewModel so they are added when it loads.
		/// </summary>
		private void AnyUnitCaseCreated(object sender, EventArgs<List<int>> e)
		{
			OpenFormAsSidePane("CaseSettingsPane", PrivaraFormId.CaseSettings);
			GroupEconomicsViewModel.Instance.CaseIdsToAddOnLoad = e.Value;
		}


		/// <summary>
		/// Does nothing when the case list control does not exist. Otherwise it focuses the list
		/// before running FindCase, so the search acts on that control.
		/// </summary>
		private void SearchCaseList()
		{
			if (ucCaseList == null) return;

			ucCaseList.Focus();
			ucCaseList.FindCase.Execute(null);
		}





		/// <summary>
		/// Returns false on every path. Any exception during session setup is logged and closes the
		/// main window instead of leaving a half-loaded session.
		/// </summary>
		private bool OnLoginSuccess(object sender, PhdEventArgs<string> ea)
		{
			try
			{
				LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.OnLoginSuccess", new StackFrame(0, true).GetFileLineNumber(), "Start of OnLoginSuccess");
				// The property value is discarded; it is read only for whatever its getter does,
				// and only when a project id is set.
				if (CurrentUserClass.Instance.ProjectId > 0)
					_ = Common.CurrentUser.OpenStartPage;

				// Hidden rather than Collapsed, so the backup button keeps its layout space for
				// users who are not power users.
				DBBackupDialogButton.Visibility = CurrentUserClass.Instance.IsPowerUser ? Visibility.Visible : Visibility.Hidden;
				_loginScreen.Close();

				// When _lvm is set, the corporate caches are cleared, open view forms are reloaded
				// if any are listed, and the status bar qualifier is reset to PRIMARY and
				// reconnected.
				if (_lvm != null)
				{
					ClearCorpLevelData();

					if (ViewFormsViewModel.Instance is not null)
					{
						if (ViewFormsViewModel.Instance?.WorkList.Count > 0)
							ViewFormsViewModel.Instance.Load();
					}

					AppStatusBarViewModel.AppStatusBarViewModelInstance.SelectedQualifierType = Common.CorpQualifierTypeEnum.PRIMARY;
					AppStatusBarViewModel.AppStatusBarViewModelInstance.ReconnectQualifiers();
				}

				// Marks the case list as not loaded so it reloads against the new session.
				CaseListViewModel.Instance.Loaded = false;

				SortManagerViewModel.Instance.Initialize();
				FilterManagerViewModel.Instance.Initialize();

				ScenarioManagerData scenarioManagerData = ScenarioManagerData.Instance;
				// Initialized is forced to false first so that Initialize reloads the scenarios
				// instead of keeping the old ones.
				scenarioManagerData.Initialized = false;
				scenarioManagerData.Initialize();

				LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.OnLoginSuccess", new StackFrame(0, true).GetFileLineNumber(), "Loading CorpProductViewModel");
				CorpProductViewModel.Instance.Load();

				LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.OnLoginSuccess", new StackFrame(0, true).GetFileLineNumber(), "Before LoginSucceeded");
				// LoginSucceeded depends on the managers and products prepared above, so these
				// calls must stay in this order.
				LoginSucceeded();
				LoadIntegrations();
				LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.OnLoginSuccess", new StackFrame(0, true).GetFileLineNumber(), "After LoginSucceeded");
			}
			catch (Exception e)
			{
				LogCl.Instance.GuiLogError(e, true, LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "OnLoginSuccess");
				Close();
			}
			return false;
		}

		/// <summary>
		/// Resets every corporate-level singleton so that nothing from the previous database
		/// survives; ReportDefinitionData is disposed rather than cleared.
		/// </summary>
		private void ClearCorpLevelData()
		{
			ReportDefinitionData.Instance.Dispose();
			GridEditorDataHelper.Clear();
			GlobalEditorViewModel.Reset();
			ProspectsViewModel.Clear();
			ProjectsViewModel.Clear();
			ModelPhaseConfigurationViewModel.Clear();
			FiscalModelsClassViewModel.ClearInstance();
			CorpProductViewModel.Clear();
			CorpProductTypesViewModel.Clear();
			CorpCaseTypeViewModel.Clear();
			CorpConventionViewModel.Clear();
			CorpCurrencyViewModel.Clear();
			CorpDeckTypesViewModel.Clear();
			CorpGroupingsViewModel.Clear();
			CorpIdCodesViewModel.Clear();
			CorpInvestmentCatViewModel.Clear();
			CorpQualifierViewModel.Clear();
			CorpRsvCategoryViewModel.Clear();
			CorpRsvClassViewModel.Clear();
			CorpScenarioViewModel.Clear();
			CorpScenarioQualifierLinkViewModel.Clear();
			CorpStreamViewModel.Clear();
			CorpStreamCategoryViewModel.Clear();
			CorpUnitViewModel.Clear();
			CorpWellTypeViewModel.Clear();
			CorpProductDisplayViewModel.Clear();
			CorpStaticVariableViewModel.Clear();
			FrzViewModel.Clear();
			MctStaticVariablesViewModel.Clear();
			MmCaseCashTemplateViewModel.Clear();
			FieldsViewModel.Clear();
			CaseFieldsViewModel.Clear();
			CaseCasesViewModel.Clear();
			CaseScenarioViewModel.Clear();
			ClassificationViewModel.Clear();
			FormulaEditorCl.Clear();
			ModelDeckViewModel.Clear();
			ProjectScenarioViewModel.Clear();
			ProjectPropertiesViewModel.Clear();
		}
		/// <summary>
		/// Re-enables the window, closes any leftover dialogs and resets the wait cursor. If the
		/// login change was cancelled, it clears that flag and stops before keyboard focus and the
		/// menu bindings are set up.
		/// </summary>
		private void OnLoginWindowClosed()
		{
			LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.OnLoginWindowClosed", new StackFrame(0, true).GetFileLineNumber(), "Start of OnLoginWindowClosed");
			if (_loginScreen != null)
			{
				_loginScreen.Closed -= (o, t) => OnLoginWindowClosed();
				_loginScreen.Dispose();
			}
			_loginScreen = null;

			IsEnabled = true;
			DialogService.Instance.CloseAllDialogs(); // in rare cases, a dialog window might still be floating around in the background.
			DialogWindow.CustomWindowIsOpen = false;

			MouseManager.SetCursor(false); // some cursor might be waiting in the foreground

			if (CurrentUserClass.Instance.LoginChangeCancelled)
			{
				CurrentUserClass.Instance.LoginChangeCancelled = false;
				return;
			}

			InitializeKeyboardFocus();

			// Binds both group case menus by property name to CaseListViewModel.Instance, so their
			// items follow that view model's tool lists.
			EconomicGroupCaseMenu.SetBinding(
				ItemsControl.ItemsSourceProperty,
				new Binding("EconomicGroupButtonTools")
				{
					Source = CaseListViewModel.Instance
				});
			NonEconomicGroupCaseMenu.SetBinding(
				ItemsControl.ItemsSourceProperty,
				new Binding("NonEconomicGroupButtonTools")
				{
					Source = CaseListViewModel.Instance
				});
			LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.OnLoginWindowClosed", new StackFrame(0, true).GetFileLineNumber(), "End of OnLoginWindowClosed");
		}

		/// <summary>
		/// Reads the window's extended style and tests WS_EX_TOPMOST (0x8). The window must already
		/// have an HwndSource; before it is shown, the cast yields null and reading Handle throws.
		/// </summary>
		public bool IsWindowTopMost()
		{
			var source = (HwndSource)PresentationSource.FromVisual(this);
			int exStyle = GetWindowLong(source.Handle, GWL_EXSTYLE);
			return (exStyle & 0x8) == 0x8;
		}
		/// <summary>
		/// Starts a new list on every call. Phases are checked only when
		/// CaseEco.Instance.InteractiveScen is above zero and checkPhase is set, and each failing
		/// phase adds an entry in the form "Label : ValidationError".
		/// </summary>
		private void BuildPhaseErrorList()
		{
			phaseErrors = new List<string>();

			if(CaseEco.Instance.InteractiveScen > 0 && checkPhase)
            {
				foreach (ModelPhaseConfigurationCl phase in ModelPhaseConfigurationViewModel.Instance.WorkList)
				{
					if (!phase.ValidatePhaseConfig())
					{
						phaseErrors.Add(phase.Label + " : " + phase.ValidationError);
					}
				}
			}
		}

		//prepare a nice message
		private void DisplayPhaseErrorList()
		{
			string errMsg;
			// An empty list shows nothing.
			if (phaseErrors.Count > 0)
            {
				//check to see if the window is active (meaning it is in the foreground)
				//If not, check again in 1 sec. 
				if (!IsActive)
                {
					// While the window is inactive, a one-second timer keeps ticking and returns
					// without doing anything. On the first tick with the window active, it stops
					// and calls this method again. For example, after three inactive seconds the
					// fourth tick shows the message.
					var timer = new DispatcherTimer();
					timer.Interval = TimeSpan.FromSeconds(1);
					timer.Start();
					timer.Tick += (s, args) =>
					{
						if (!IsActive)
						{
							return;
						}
						timer.Stop();
						DisplayPhaseErrorList();
					};
					return;
                }

				// Three errors produce "There are errors in 3 phase configurations in this
				// database."; one error uses the singular wording.
				if (phaseErrors.Count > 1)
					errMsg = "There are errors in " + phaseErrors.Count.ToString() + " phase configurations in this database.";
				else
					errMsg = "There are errors in a phase configuration in this database.";

				errMsg = errMsg + Environment.NewLine + "You can continue working in this database, but case calculations may be incorrect until these issues are corrected." + Environment.NewLine;
				foreach (string error in phaseErrors)
				{
					errMsg = errMsg + Environment.NewLine + error;
				}
				// The dialog is queued at Background priority. If a dialog titled "Invalid Phase
				// Configuration" is already open, the method returns early and the list is not
				// cleared. Pressing "Edit" maps to Yes and opens the phase configuration. The list
				// is cleared once the dialog closes.
				Application.Current.Dispatcher.BeginInvoke(
					System.Windows.Threading.DispatcherPriority.Background,
						new System.Windows.Threading.DispatcherOperationCallback
						(
							delegate
							{
								//if there is already a phase error message displayed, do not open another one.
								if (DialogService.Instance.GetDialogView("Invalid Phase Configuration") != null)
								{
									return null;
								}
								var dr = DialogService.Instance.ShowMultiButtonMessage(errMsg, "Invalid Phase Configuration", true, "Edit", "Close");
								if (dr == PrivaraDialogResults.Yes)
									openPhaseConfig();
								phaseErrors.Clear();
								return null;
							}
						)
					, null);
			}
		}

		/// <summary>
		/// Clears delayPhaseValidation, then builds and shows the errors in one pass.
		/// </summary>
		private void ValidatePhase()
		{
			delayPhaseValidation = false;
			BuildPhaseErrorList();
			DisplayPhaseErrorList();
		}
		/// <summary>
		/// When _lvm is set, it closes open panes, leaves single-user input mode in database mode,
		/// closes reports if the user was already initialized, and clears the new cases list.
		/// Setting _lvm to null afterwards means later calls skip this cleanup unless _lvm is set
		/// again.
		/// </summary>
		private void LoginSucceeded()
		{
			LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.LoginSucceeded", new StackFrame(0, true).GetFileLineNumber(), "Start of LoginSucceeded");
			if (_lvm != null)
			{
				if (ViewManager.PanesInView.Any())
					ViewManager.ClosePanes();

				// need to close any open economic output view in database mode
				if (ViewManager.InDatabaseMode)
					ExitSingleUserInputMode();

				if (CurrentUser != null && CurrentUser.Initialized)
					CloseReports();

				CaseListCl.Instance.ClearNewCasesList();
			}
			// The case list's reload hook now points at the view model's refresh method.
			CaseListCl.Instance.SetReload = CaseListViewModel.Instance.RefreshCaseList;
			_lvm = null;
			IsEnabled = true;
			LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.LoginSucceeded", new StackFrame(0, true).GetFileLineNumber(), "Before LoadCommands");
			LoadCommands();
			LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.LoginSucceeded", new StackFrame(0, true).GetFileLineNumber(), "Before PrepareLists");
			PrepareLists();
			LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.LoginSucceeded", new StackFrame(0, true).GetFileLineNumber(), "Before ReportViewModel LoadData");
			ReportViewModel.Instance.LoadData();
			LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.LoginSucceeded", new StackFrame(0, true).GetFileLineNumber(), "Before LoadReports");
			LoadReports();

			// Marks the user as initialized after the reports are loaded, so the next
			// LoginSucceeded with _lvm set closes those reports.
			if (CurrentUser != null)
				CurrentUser.Initialized = true;

			LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.LoginSucceeded", new StackFrame(0, true).GetFileLineNumber(), "Before BuildPhaseErrorList");
			// Only builds the error list here; it is shown later by DisplayPhaseErrorList.
			BuildPhaseErrorList();

			MouseManager.SetCursor(false); // in case some cursor is currently waiting
			IsEnabled = true;
			Visibility = Visibility.Visible;
			ShowHideFloatingPanes(true);
			// The title is the server name, five spaces, then the database name after
			// RemovePhdFromName.
			Title = CurrentUserClass.Instance.ServerName + @"     " + CurrentUserClass.Instance.DatabaseName.RemovePhdFromName();
			SetRibbonTabItem("CasesTab");
			Common.CurrentUser.DisplayAPI = true;
			InitializeKeyboardFocus();
			LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "MainWindow.LoginSucceeded", new StackFrame(0, true).GetFileLineNumber(), "End of LoginSucceeded");
		}

		/// <summary>
		/// If the registry value "Clear" is true, it deletes the log file named by "Filename", or
		/// logs\PHDwinLog.csv under the application base directory when "Filename" is empty. A
		/// failed delete is logged. When the key is missing, GetValue returns null and
		/// Convert.ToBoolean(null) is false, so nothing is deleted.
		/// </summary>
		private void InitializeLogging()
		{
			if (Convert.ToBoolean(Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Error Log", "Clear", 0)))
			{
				string myFile = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Error Log", "Filename", "")?.ToString() ?? String.Empty;
				if (String.IsNullOrEmpty(myFile))
					myFile = AppDomain.CurrentDomain.BaseDirectory + "\\logs\\PHDwinLog.csv";
				if (File.Exists(myFile))
				{
					try
					{
						File.Delete(myFile);
					}
					catch (Exception ex)
					{
						LogCl.Instance.GuiLogError(ex.ExceptionInfo(true), true, LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "InitializeLogging");
					}
				}
			}

			try
			{
				// When "LogPersistance" is not true, "Levels" is reset to 0. Registry errors here,
				// such as missing write access to HKEY_LOCAL_MACHINE, are swallowed.
				if (!Convert.ToBoolean(Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Error Log", "LogPersistance", 0)))
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Error Log", "Levels", 0);
			}
			catch
			{
			}
		}
		private void SelectHomeTabExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			SelectHomeTab();
		}

		/// <summary>
		/// A get-only auto-property, so it can only be assigned in a constructor.
		/// </summary>
		public ICommand ChangeTabToHomeCommand { get; }

		/// <summary>
		/// The home tab is the ribbon tab named "CasesTab".
		/// </summary>
		public void SelectHomeTab()
		{
			SetRibbonTabItem("CasesTab");
		}
		public ICommand RunIntegrationCommand { get; }
	}
}
