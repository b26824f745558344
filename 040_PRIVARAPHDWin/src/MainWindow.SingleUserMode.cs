/*
 * Runs the main window's switch between normal and single-user database editing, along with its
 * login windows, close sequence and settings load. Entering single-user mode changes the ribbon,
 * puts ViewManager into database mode, stops SQL dependency notifications and then asks the
 * database layer for single-user access. Any failure there rolls the UI back and restarts the
 * notifications. Exiting reverses those steps, then closes and reopens the eco engine's scenario
 * and case and fires refresh events. CurrentUserClass.Instance.InSingleUser is the shared flag:
 * entry sets it, SingleUserUIRefresh clears it, and window closing reads it to decide whether to
 * exit first.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.Ribbon;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.EventManager;
using PRIVARA.Graphics;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.UiCore.Interfaces;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.Reports;
using PRIVARA.ViewModels.ScenarioManager;
using PRIVARA.ViewModels.SortFilter;
using PRIVARA.ViewModels.ViewModels;

namespace PRIVARA.PHDWin
{
	// ReSharper disable once RedundantExtendsListEntry
	public partial class MainWindow : XamRibbonWindow, IMainWindow, IReloadCase, IGraphLoader, IDockParent, IDisposable, INotifyPropertyChanged, IDialogMainWindow, IMainWindowCaseList
	{
		#region Max/Min Toggle

		/// <summary>
		/// Undoes a forced maximize of _maxedPane and returns the pane to a dockable state if it
		/// was docked before. Clearing _maxedPane last makes a second call a no-op.
		/// </summary>
		void ResetMaximizedState()
		{
			if (_maxedPane == null) return;
			ForceItemMaximizeDockManager.SetIsForcedMaximum(_maxedPane, false);

			if (_maxedPaneWasDocked)
			{
				_maxedPaneWasDocked = false;
				_maxedPane.ExecuteCommand(ContentPaneCommands.ChangeToDockable);
			}

			_maxedPane = null;
		}

		#endregion

		#region Chat

		/// <summary>
		/// The popup and chat control are created once and reused, but their settings are reapplied
		/// on each click. StaysOpen false lets a click elsewhere close the popup, and the negative
		/// offsets place it up and to the left of StatusNote. The active user list is requested
		/// only after the popup is open.
		/// </summary>
		void ChatClick(object sender, RoutedEventArgs e)
		{
			if (_chatWinPop == null)
				_chatWinPop = new System.Windows.Controls.Primitives.Popup();
			if (_chatwin == null)
				_chatwin = new Controls.UcChat();

			_chatwin.SetParentPopup(_chatWinPop);
			_chatWinPop.AllowsTransparency = true;
			_chatWinPop.Height = 380;
			_chatWinPop.Child = _chatwin;
			_chatWinPop.StaysOpen = false;
			_chatWinPop.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
			_chatWinPop.PlacementTarget = StatusNote;
			_chatWinPop.HorizontalOffset = -243;
			_chatWinPop.VerticalOffset = -310;
			_chatWinPop.IsOpen = true;

			_chatwin.GetActiveUsers();
		}

		#endregion

		/// <summary>
		/// Each click opens a new non-modal spy window; no earlier instance is kept or reused.
		/// </summary>
		void EventSpyButtonClick(object sender, RoutedEventArgs e)
		{
			var wnd = new Controls.Windows.EventSpyWnd();
			wnd.Show();
		}

		#region IDisposable

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool native)
		{
			
		}

		#endregion

		#region Compile Group

		/// <summary>
		/// The compile runs synchronously between StartLoading and StopLoading with the wait cursor
		/// on. A false result is logged with the engine's LastError, and VM_LoadCase fires in both
		/// cases so the current case reloads.
		/// </summary>
		void CompileGroupButtonClick(object sender, RoutedEventArgs e)
		{
			MouseManager.SetCursor(true);
			LoadingViewModel.Instance.StartLoading(this);

			var result = CaseEco.Instance.CompileGroup();
			LoadingViewModel.Instance.StopLoading(this);
			MouseManager.SetCursor(false);

			if (result == false)
			{
				LogCl.Instance.GuiLogError(CaseEco.Instance.LastError, true);
			}

			EventMgr.Fire("VM_LoadCase", this, new PhdEventArgs<string>("Case Changing", CurrentCaseCl.Instance.CaseId));
		}

		#endregion

		#region Single User Mode

		/// <summary>
		/// Both event handlers only forward to the public enter and exit methods, so event-driven
		/// and direct calls take the same path.
		/// </summary>
		void OnEnterSingleUser(object sender, PhdEventArgs<string> phdEventArgs)
		{
			EnterSingleUserInputMode();
		}

		void OnExitSingleUser(object sender, PhdEventArgs<string> phdEventArgs)
		{
			ExitSingleUserInputMode();
		}

		/// <summary>
		/// Returns the ribbon and views to normal and clears InSingleUser. It runs on a normal exit
		/// and when entry fails. It does not re-enable tabs, so callers must do that first.
		/// </summary>
		void SingleUserUIRefresh()
		{
			QuickAccess.IsEnabled = true;
			SingleUserGroup.Visibility = Visibility.Collapsed;
			SingleUserModeCancelButton.IsEnabled = false;

			LogCl.Instance.GuiLogMsg("Before Calling ViewManager.ExitDatabaseMode");
			ViewManager.ExitDatabaseMode(false);
			LogCl.Instance.GuiLogMsg("After Calling ViewManager.ExitDatabaseMode");

			ToggleDatabaseModeButtonState();

			CurrentUserClass.Instance.InSingleUser = false;
		}

		/// <summary>
		/// Re-enables every tab and removes the placeholder, found by exact ordinal name. If the
		/// placeholder is absent, nothing is removed.
		/// </summary>
		void RestoreRibbonAfterSingleUserFailure()
		{
			foreach (var t in RibbonControl.Tabs)
				t.IsEnabled = true;
			var placeholder = QuickAccess.Items.Cast<QatPlaceholderTool>().FirstOrDefault(item => string.CompareOrdinal(item.Name, "DATABASEMODE_BUTTON") == 0);
			if (placeholder != null)
				QuickAccess.Items.Remove(placeholder);
		}

		/// <summary>
		/// With pPseudo true, only the UI changes: the flag stays unset and the database is not
		/// touched. Every tab other than DatabaseTabHeader and the selected tab is disabled.
		/// </summary>
		public void EnterSingleUserInputMode(bool pPseudo = false)
		{
			LogCl.Instance.GuiLogMsg("Start of EnterSingleUserInputMode");

			foreach (var t in RibbonControl.Tabs)
			{
				var tabItem = t;
				if (tabItem.Name != "DatabaseTabHeader" && tabItem != RibbonControl.SelectedTab)
					tabItem.IsEnabled = false;
			}

			SingleUserGroup.Visibility = Visibility.Visible;
			SingleUserModeCancelButton.IsEnabled = true;

			// The placeholder is added only when absent, so entering twice does not duplicate it.
			if (QuickAccess.Items.Cast<QatPlaceholderTool>().Where(item => string.CompareOrdinal(item.Name, "DATABASEMODE_BUTTON") == 0).Any() == false)
			{
				QuickAccess.Items.Add(new QatPlaceholderTool("DATABASEMODE_BUTTON"));
			}

			ViewManager.EnterDatabaseMode(false);

			if (pPseudo)
				return;

			ToggleDatabaseModeButtonState();
			CurrentUserClass.Instance.InSingleUser = true;

			// The single-user request is made only if the database is not already single-user.
			if (!PhdSql.Framework.Dal.PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
			{
				// Notifications are stopped before the switch. Every failure path restarts them,
				// so they resume whenever the database stays multi-user.
				PhdSql.Tables.Base.SqlDependCtrl.KillSqlDepend();
				try
				{
					var singleuser = PhdSql.Framework.Dal.PSUMode.SetSingleUser(CurrentUser.DatabaseName);
					// A false result and an exception get the same rollback: restart
					// notifications, restore the ribbon, refresh the UI and show an error. The
					// exception case also appends its details to the message.
					if (!singleuser)
					{
						PhdSql.Tables.Base.SqlDependCtrl.startSql_Depend(PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr());
						RestoreRibbonAfterSingleUserFailure();
						SingleUserUIRefresh();
						DialogService.Instance.ShowDetailedError("couldn't take " + CurrentUser.DatabaseName + " to single user mode.", "Error", "Close", "Error", false);
					}
				}
				catch (Exception Err)
				{
					PhdSql.Tables.Base.SqlDependCtrl.startSql_Depend(PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr());
					RestoreRibbonAfterSingleUserFailure();
					SingleUserUIRefresh();
					DialogService.Instance.ShowDetailedError("couldn't take " + CurrentUser.DatabaseName + " to single user mode." + Environment.NewLine + Err.ExceptionInfo(),
						"Error", "Close", "Error", false);
				}
			}

			LogCl.Instance.GuiLogMsg("End of EnterSingleUserInputMode");
		}

		void exitSingleUser()
		{
			LogCl.Instance.GuiLogMsg("Start of ExitSingleUserInputMode");

			//MakeMultiUser
			if (PhdSql.Framework.Dal.PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
			{
				PhdSql.Framework.Dal.PSUMode.SetMultiUser(CurrentUser.DatabaseName);
				PhdSql.Tables.Base.SqlDependCtrl.startSql_Depend(PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr());
			}

			for (var i = 0; i < RibbonControl.Tabs.Count; i++)
			{
				RibbonControl.Tabs[i].IsEnabled = true;
			}
			// Takes off the last quick access item, which is the position where entry appends the
			// placeholder.
			QuickAccess.Items.RemoveAt(QuickAccess.Items.Count - 1);

			SingleUserUIRefresh();

			// The price cache is cleared and the engine's interactive case and scenario are
			// closed. The case is closed only when both ids are positive, so the data can be
			// reopened below from the database.
			PhdSql.Tables.Corp.GasEnergyPriceCl.Clear();
			if (CaseEco.Instance.InteractiveCase > 0 && CaseEco.Instance.InteractiveScen > 0)
				CaseEco.Instance.CloseCase(CaseEco.Instance.InteractiveCase, CaseEco.Instance.InteractiveScen, 0);
			if (CaseEco.Instance.InteractiveScen > 0)
				CaseEco.Instance.CloseScenario(CaseEco.Instance.InteractiveScen);

			// A ScenarioId of -1 makes the first scenario in Scenarios active. If the list is
			// empty, nothing changes.
			if (CurrentUser.ScenarioId == -1)
			{
				var scen = Scenarios.FirstOrDefault();
				if (scen != null)
				{
					CurrentUser.ScenarioId = scen.Id;
					CurrentUser.ScenarioLabel = scen.Label;
					ProjectPropertiesViewModel.Instance.SetActiveScenario(CurrentUser.ScenarioId, false, true);
				}
			}
			else
			{
				// The current scenario is looked up by id to refresh its label. If it no longer
				// exists, the id and label stay as they were.
				var scen = (from x in Scenarios
							where x.Id == CurrentUser.ScenarioId
							select x).FirstOrDefault();
				if (scen != null)
				{
					CurrentUser.ScenarioId = scen.Id;
					CurrentUser.ScenarioLabel = scen.Label;
				}

				// Because && short-circuits, OpenScenario is called only when the engine's
				// interactive scenario differs from the user's.
				if ((CaseEco.Instance.InteractiveScen != CurrentUser.ScenarioId) && (!CaseEco.Instance.OpenScenario(CurrentUser.ScenarioId, true)))
				{
					LogCl.Instance.GuiLogError("Error opening Scenario in ecoengine. " + Environment.NewLine + CaseEco.Instance.LastError, true);
				}

				LogCl.Instance.GuiLogMsg("Start of ExitSingleUserInputMode Dispatcher Method");

				var caseListChangePhdEventArgs = new PhdEventArgs<string>("ScenarioListChanged", 0);
				PhdEventMgrCl.EventManager.Fire("ScenarioListChanged", this, caseListChangePhdEventArgs);

				LogCl.Instance.GuiLogMsg("After Firing EventList.Scenario.ListChanged in ExitSingleUserInputMode Dispatcher Method");

				ScenariosFlyoutViewModel.Instance.DemandLoadCases(CurrentUserClass.Instance.ProjectId, CurrentUser.ScenarioId);
				// If the current case is not among the scenario's loaded cases, its id is reset to
				// 0. The assignment happens while EventsOff is true.
				if ((ScenariosFlyoutViewModel.Instance.GetCase(CurrentUser.CurrentCaseId) == null))
				{
					CurrentUser.EventsOff = true;
					CurrentUser.CurrentCaseId = 0;
					CurrentUser.EventsOff = false;
				}

				// The case is reopened only when it differs from the engine's interactive case; a
				// failure is logged with LastError.
				if ((CaseEco.Instance.InteractiveCase != CurrentUser.CurrentCaseId) && (!CaseEco.Instance.OpenCase(CurrentUser.CurrentCaseId, CurrentUser.ScenarioId, 0, true)))
				{
					LogCl.Instance.GuiLogMsg("Error opening case in ecoengine. " + Environment.NewLine + CaseEco.Instance.LastError, true);
				}

				FiscalModelsClassViewModel.Instance.ResetLists();
			}

			// Runs for both branches: resets the phase configuration list, fires RefreshCaselist
			// with the scenario id, and clears the graph cache.
			CurrentCaseCl.Instance.UpdateCurrentCasePhaseConfigurationList(0);
			EventMgr.Fire("RefreshCaselist", this, new PhdEventArgs<string>("Scenario Changed", CurrentUser.ScenarioId));
		   
			GraphManager.ClearCachedScenarioList();
			LogCl.Instance.GuiLogMsg("End of ExitSingleUserInputMode Dispatcher Method");
		}

		public void ExitSingleUserInputMode()
		{
			exitSingleUser();
		}

		/// <summary>
		/// Creates a new login window when none exists or when the call is not part of a transfer.
		/// That window is modal and owned by this window unless it comes from a transfer. A
		/// transfer that finds a window already open reuses it and only changes its database
		/// selection.
		/// </summary>
		void Login(string database, bool isFromTransfer = false)
		{
			IsEnabled = false;
			ShowHideFloatingPanes(false);

			if (_loginScreen == null || !isFromTransfer)
			{
				DialogWindow.CustomWindowIsOpen = true;
				CurrentUserClass.Instance.LoginChangeCancelled = false;
				_loginScreen = new Controls.Windows.LoginWnd(database);
				_loginScreen.Closed += (o, t) => OnLoginWindowClosed();
				if (!isFromTransfer)
				{
					_loginScreen.Owner = this;
					_loginScreen.ShowInTaskbar = false;
					NotificationManager.CloseToastWindows();
					_loginScreen.ShowDialog();
				}
				else
					_loginScreen.Show();
				return;
			}

			_loginScreen.ConnectionData.DataBaseLabel = DatabasePrefix.AddPhdToName(database);
			var selDatabase = new PhdDatabaseCl();
			selDatabase.Label = _loginScreen.ConnectionData.DataBaseLabel;
			_loginScreen.ConnectionData.DataBases.NewRow()["Name"] = selDatabase.Label;
			_loginScreen.ConComponent.EnumSqlDatabases();

			// If no enumerated database has the prefixed label, selDatabase becomes null and the
			// selection is set to null.
			selDatabase = _loginScreen.ConComponent.DatabaseList.FirstOrDefault(x => x.Label == selDatabase.Label);

			if (_loginScreen.ConnectionData.SelectedDatabase == null || _loginScreen.ConnectionData.SelectedDatabase.Label != selDatabase?.Label)
			{

				_loginScreen.ConnectionData.SelectedDatabase = selDatabase;
			}

			// The combo box item is matched by label containment, not equality. With no match, the
			// last item is selected.
			var dataitem = _loginScreen.DBcombobox.Items.Cast<object>()?.Cast<PhdDatabaseCl>()
							?.FirstOrDefault(i => i.Label.Contains(_loginScreen.ConnectionData.DataBaseLabel));

			if (dataitem != null)
			{
				_loginScreen.DBcombobox.SelectedItem = dataitem;
			}
			else
			{
				_loginScreen.DBcombobox.SelectedItem = _loginScreen.DBcombobox.Items.GetItemAt(_loginScreen.DBcombobox.Items.Count - 1);
			}
		}

		/// <summary>
		/// Always builds a new login window and, by default, hides the main window. A re-login gets
		/// an automation id and is shown modal, owned by this window. Otherwise the window is shown
		/// non-modal.
		/// </summary>
		void Login(bool expanded = false, bool hidden = true, bool isFromReLogin = false)
		{
			IsEnabled = false;
			if (hidden)
			{
				Visibility = Visibility.Hidden;
			}
			ShowHideFloatingPanes(false);
			DialogWindow.CustomWindowIsOpen = true;
			CurrentUserClass.Instance.LoginChangeCancelled = false;
			_loginScreen = new Controls.Windows.LoginWnd(false, expanded, isFromReLogin);

			_loginScreen.Closed += (o, t) => OnLoginWindowClosed();
			if (isFromReLogin)
			{
				_loginScreen.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, "V3LoginWindow");
				_loginScreen.Owner = this;
				_loginScreen.ShowInTaskbar = false;
				NotificationManager.CloseToastWindows();
				_loginScreen.ShowDialog();
			}
			else
			{
				_loginScreen.Show();
			}
		}
		#endregion

		#region INotifyPropertyChanged Implementation
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName supplies the calling property's name when none is passed.
		/// </summary>
		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		#region EventMethods
		/// <summary>
		/// Steps run in order and any of them can cancel: users who are not logged in close without
		/// checks; a running load cancels; a dirty case prompts; then all forms prompt. Single-user
		/// mode is exited before cleanup, so the database returns to multi-user before the user is
		/// saved and the eco connection closes.
		/// </summary>
		void MainWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			(sender as XamRibbonWindow)?.Focus();

			// ignore close if user has not logged in
			if (CurrentUser == null || !CurrentUser.Initialized)
				return;

			// prevent close because of LongOperation
			if (LoadingViewModel.Instance.Loading || CurrentCaseCl.Loading > 0)
			{
				e.Cancel = true;
				return;
			}

			EndEditModeOnActiveForm(Dm.ActivePane);

			if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
			{
				e.Cancel = ConfirmSavePendingChangesOnWindowClosing();
				if (e.Cancel)
					return;
			}

			if (!ViewManager.PromptToSaveAllForms())
			{
				e.Cancel = true;
				return;
			}

			if (CurrentUserClass.Instance.InSingleUser)
				ExitSingleUserInputMode();

			CleanupBeforeClosingMainWindow();

			CurrentCaseCl.Instance.Dispose();
		}

		/// <summary>
		/// Cancel keeps the window open, Yes saves the case, and No marks it clean. The captured
		/// flag is read after CheckForSave returns.
		/// </summary>
		bool ConfirmSavePendingChangesOnWindowClosing()
		{
			var cancel = false;
			CaseUtilities.Instance.CheckForSave(result =>
			{
				switch (result)
				{
					case PrivaraDialogResults.Cancel:
						cancel = true;
						break;
					case PrivaraDialogResults.Yes:
						CurrentCaseCl.Instance.Save(false, false, true);
						break;
					case PrivaraDialogResults.No:
						CurrentCaseCl.Instance.Dirty = RecordStatus.Clean;
						break;
				}
			}, true);
			return cancel;
		}

		/// <summary>
		/// Reports close and settings save first; then edit mode ends and panes close. The user is
		/// saved next, and the eco connection closes last.
		/// </summary>
		void CleanupBeforeClosingMainWindow()
		{
			CloseReports();
			SaveApplicationSettings();

			EndEditModeOnActiveForm(Dm.ActivePane);
			ViewManager.ClosePanesOnShutDown();
			// Where the user stands is kept for the next login.
			UserUserCl.SaveCurrentUser(CurrentUserClass.Instance, true);
			CloseEcoConnection();
		}

		/// <summary>
		/// The case closes before the scenario, and the engine itself closes only while EcoOpen is
		/// true; the flag is then cleared.
		/// </summary>
		void CloseEcoConnection()
		{
			if (CaseEco.Instance.InteractiveCase > 0 && CaseEco.Instance.InteractiveScen > 0)
				CaseEco.Instance.CloseCase(CaseEco.Instance.InteractiveCase, CaseEco.Instance.InteractiveScen, 0);
			if (CaseEco.Instance.InteractiveScen > 0)
				CaseEco.Instance.CloseScenario(CaseEco.Instance.InteractiveScen);
			if (UserUserCl.EcoOpen)
			{
				CaseEco.Instance.Close();
				UserUserCl.EcoOpen = false;
			}
		}

		/// <summary>
		/// Preferences load only once. Window state and ribbon preferences are applied on every
		/// call, but the theme, graph settings and hot keys are copied only if loading succeeded.
		/// Any exception is logged and not rethrown, so the remaining steps are skipped.
		/// </summary>
		void LoadApplicationSettings()
		{
			try
			{
				if (!Controls.Preferences.Loaded)
				{
					Controls.Preferences.Load();
				}
				LoadMainWindowState();
				Controls.Preferences.LoadRibbonPreferences(RibbonControl, UpdateRibbonLabelsWithHotKeys);

				if (Controls.Preferences.Loaded)
				{
					CurrentUserClass.Instance.CurrentTheme = Controls.Preferences.Instance.CurrentTheme;
					CurrentUserClass.Instance.ShowGraphTitles = Controls.Preferences.Instance.ShowGraphTitles;
					GraphManager.Editor.MultiEditorViewState = Controls.Preferences.Instance.GraphsMultiSegmentEditorViewState;
					SortManagerViewModel.Instance.InitializeHotKeys();
					FilterManagerViewModel.Instance.InitializeHotKeys();
					ReportViewModel.Instance.InitializeHotKeys();
				}

				LoadThemes();
				ThemeViewModel.Instance.ChangeTheme(CurrentUserClass.Instance.CurrentTheme);

			}
			catch (Exception e)
			{
				LogCl.Instance.GuiLogError(e, true);
			}
		}
		#endregion
	}
}
