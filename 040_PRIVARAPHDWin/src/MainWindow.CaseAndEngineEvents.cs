#region

using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Ribbon.Events;
using Infragistics.Windows.Themes;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls;
using PRIVARA.Controls.Behaviors;
using PRIVARA.EventManager;
using PRIVARA.Graphics;
using PRIVARA.Graphics.Utility;
using PRIVARA.Merge;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Resources;
using PRIVARA.UiCore.Interfaces;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.GroupEconomics;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.Reports;

#endregion

namespace PRIVARA.PHDWin
{
	/// <summary>
	///     Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : XamRibbonWindow, IMainWindow, IReloadCase, IGraphLoader, IDockParent,
		IDialogMainWindow, IMainWindowCaseList
	{
		#region Methods

		/// <summary>
		///     Handle event after import has completed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ea"></param>
		private void OnRefreshAfterImport(object sender, PhdEventArgs<string> ea)
		{
			//first close all case in ecoengine
			if (CaseEco.Instance.InteractiveCase > 0 &&
			    CaseEco.Instance.InteractiveScen > 0 &&
			    !CaseEco.Instance.CloseCase(CaseEco.Instance.InteractiveCase, CurrentUserClass.Instance.ScenarioId, 0)
			) {
				LogClExtension.GuiLogMsg(LogCl.Instance,
					"Error Closing Case in ecoengine. " + Environment.NewLine + CaseEco.Instance.LastError);
			}

			//close scenario if created in ecoengine
			if (CaseEco.Instance.InteractiveScen > 0 &&
			    !CaseEco.Instance.CloseScenario(CaseEco.Instance.InteractiveScen)) {
				LogClExtension.GuiLogMsg(LogCl.Instance,
					"Error closing Scenario in ecoengine. " + Environment.NewLine + CaseEco.Instance.LastError);
			}

			//open the original scenario
			if (CaseEco.Instance.InteractiveScen != CurrentUser.ScenarioId &&
			    !CaseEco.Instance.OpenScenario(CurrentUser.ScenarioId, true)) {
				LogClExtension.GuiLogMsg(LogCl.Instance,
					"Error opening Scenario in ecoengine. " + Environment.NewLine + CaseEco.Instance.LastError);
			}

			//reopen the original case
			if (CaseEco.Instance.InteractiveCase != CurrentUser.CurrentCaseId) {
				if (!CaseEco.Instance.OpenCase(CurrentUser.CurrentCaseId, CurrentUser.ScenarioId, 0, true)) {
					LogClExtension.GuiLogMsg(LogCl.Instance,
						"Error opening case in ecoengine. " + Environment.NewLine + CaseEco.Instance.LastError,
						true);
				}
			}

			RefreshAfterMerge();

			//update scenario list for the case
			var newEa =
				new PhdEventArgs<string>("ScenarioListChanged", 0);
			PhdEventMgrCl.EventManager.Fire("ScenarioListChanged", this,
				newEa);
			CurrentCaseClass.CurrentCaseClassInstance.resetQualifiers(CurrentUser.ScenarioId);

			CurrentCaseCl.Instance.UpdateCurrentCasePhaseConfigurationList(0);

			FiscalModelsClassViewModel.Instance.ResetLists();

			//update any forms that are active
			if (ViewFormsViewModel.Instance != null && ViewFormsViewModel.Instance.WorkList?.Count > 0) {
				ViewFormsViewModel.Instance.Load();
			}

			// ea.Data may carry the case id as a string or an int. When it is missing or zero or
			// less, the case already loaded is reloaded. For example, Data "0" with CaseId 42
			// reloads case 42.
			var intCaseId = 0;
			if (ea.Data is string) {
				intCaseId = Convert.ToInt32(ea.Data);
			}
			else if (ea.Data is int) {
				intCaseId = (int)ea.Data;
			}

			if (intCaseId <= 0 && CurrentCaseCl.Instance.CaseId > 0) {
				intCaseId = CurrentCaseCl.Instance.CaseId;
			}

			EventMgr.Fire("VM_LoadCase", this,
				new PhdEventArgs<string>("Case Changing", intCaseId));
		}

		/// <summary>
		///     Handle event sent when report processing is started or stopped
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ea"></param>
		private void OnReportsRunningChanged(object sender, PhdEventArgs<string> ea) {
			OnPropertyChanged("ScenariosEnabled");
		}

		/// <summary>
		///     Save the current user to the database
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ea"></param>
		private bool OnSaveCurrentUser(object sender, PhdEventArgs<string> ea) {
			//don't save if loading or logging in
			if (CurrentUserClass.Loading == 0 && _loggingIn == 0) {
				UserUserCl.SaveCurrentUser(CurrentUserClass.Instance);
			}

			return false;
		}

		public bool ReReadRegistration()
		{
			var res = CaseEco.Instance.GetLicense(out var systemId, out var daysLeft);

			ApplicationMenuInfoBehavior.SystemId = systemId;

			return res && daysLeft >= 0;
		}

		/// <summary>
		///     Handle case when the current user has changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ea"></param>
		/// <returns></returns>
		private bool OnCurrentUserChanged(object sender, PhdEventArgs<string> ea) {
			return true;
		}

		/// <summary>
		///     Reconnect to the ecoEngine
		///     If "Ignore" is received from user, just close the app because
		///     changes have been lost or the case is in an indeterminate state
		///     If db sign-on was determined to be a trusted connection, use
		///     current PHDwin user name
		///     Otherwise, use user name and password supplied from login box
		/// </summary>
		/// <param name="results"></param>
		private void _reconnectEcoEngine(PrivaraDialogResults results) {
			// NO means the user chose to close. The case is marked clean first so closing does not
			// prompt to save changes the crashed engine may have lost.
			if (results == PrivaraDialogResults.No) {
				if (CurrentCaseCl.Loading <= 0) {
					CurrentCaseCl.Instance.Dirty = RecordStatus.Clean;
				}

				Close();
				return;
			}

			// YES only comes from the dirty-case dialog, so the save is attempted only when there
			// are pending changes and no case load is in progress.
			if (results == PrivaraDialogResults.Yes && CurrentCaseCl.Loading <= 0 &&
			    CurrentCaseCl.Instance.Dirty != RecordStatus.Clean) {
				CurrentCaseCl.Instance.Save();
			}

			//get systemid - if don't have that, there's a serious problem. Ask user to exit and restart, then shut down
			if (!ReReadRegistration()) {
				// The shutdown notice is queued on the dispatcher instead of shown inline, so this
				// method returns before the dialog runs. The nested call with NO then closes the
				// window whatever button the user presses.
				Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate (object o) {
					if (DialogService.ServiceIsAvailable) {
						var sMsg =
							"PHDwin can't validate the user license, and will be shut down. Please contact tech support if this problem keeps occurring.";
						DialogService.Instance.ShowConfirmationDialog(
							sMsg,
							"Shutting Down",
							PrivaraMessageBoxButtons.OkCancel,
							PrivaraMessageBoxModes.Question);
						_reconnectEcoEngine(PrivaraDialogResults.No);
					}

					return null;
				}), null);

				return;
			}

			// With a trusted connection the engine gets empty user and password strings and only
			// the PHDwin user name. Otherwise the stored database credentials are passed.
			bool blnOpened;
			if (CurrentUser.TrustedConnection) {
				blnOpened = CaseEco.Instance.Open(CurrentUserClass.Instance.ServerName,
					CurrentUserClass.Instance.DatabaseName,
					CurrentUserClass.Instance.CurrentUserName, "", "");
			}
			else {
				blnOpened = CaseEco.Instance.Open(CurrentUserClass.Instance.ServerName,
					CurrentUserClass.Instance.DatabaseName,
					CurrentUserClass.Instance.CurrentUserName, CurrentUser.DdUserName,
					CurrentUser.DdPassword);
			}

			if (!blnOpened) {
				LogClExtension.GuiLogError(LogCl.Instance,
					"Error connecting to ecoengine. " + Environment.NewLine + CaseEco.Instance.LastError, true);
				Close();
				return;
			}

			// EcoOpen is set as soon as the engine connection succeeds, before the scenario opens.
			// A scenario failure after this still closes the window.
			UserUserCl.EcoOpen = true;
			blnOpened = CaseEco.Instance.OpenScenario(CurrentUserClass.Instance.ScenarioId, true);
			if (!blnOpened) {
				LogClExtension.GuiLogError(LogCl.Instance,
					"Error opening Scenario in ecoengine. " + Environment.NewLine + CaseEco.Instance.LastError,
					true);
				Close();
				return;
			}

			// No current case means nothing to reload; the engine stays open on the scenario
			// alone.
			if (CurrentUser.CurrentCaseId <= 0) {
				return;
			}

			//reopen the case and load the data
			CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, false);
		}
		/// <summary>
		///     Handle eco engine notifications of license no longer available
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ea"></param>
		/// <returns></returns>
		private bool OnNetLicenseWarning(object sender, PhdEventArgs<int> ea) {
			var message =
				"The PHDwin license server has not responded in the last 15 minutes or no licenses are available. Please save your work and exit PHDwin immediately.";

			// Pass the delegate to the Dispatcher.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate {
				DialogService.Instance.ShowConfirmationDialog(
					message,
					"License Not Available",
					PrivaraMessageBoxButtons.Ok,
					PrivaraMessageBoxModes.Warning);
				return null;
			}), null);

			return true;
		}

		/// <summary>
		///     Handle eco engine notifications of ongoing inability to connect to license server
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ea"></param>
		/// <returns></returns>
		private bool OnNetLicenseShutdown(object sender, PhdEventArgs<int> ea) {
			const string
				message =
					"The PHDwin license server has not responded in the last 15 minutes. PHDwin will now close. Press Ok to save any changes you have made or Close to exit without saving.";

			// Pass the delegate to the Dispatcher.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate {
				var results = DialogService.Instance.ShowConfirmationDialog(
					message,
					"License Not Available",
					PrivaraMessageBoxButtons.OkCancel,
					PrivaraMessageBoxModes.Warning);

				if (results == PrivaraDialogResults.Yes) {
					CurrentCaseCl.Instance.Save();
				}

				UserUserCl.SaveCurrentUser(CurrentUserClass.Instance, true);

				Close();
				return null;
			}), null);

			return true;
		}

		/// <summary>
		///     Handle case when the ecoEngine crashed or normal errors have occurred
		///     Try to restart
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ea"></param>
		/// <returns></returns>
		private bool OnEcoEngineDown(object sender, PhdEventArgs<int> ea) {
			UserUserCl.EcoOpen = false;
			ReportProgressTask.RemoveReports();
			MultiBatchReportsViewModel.Instance.CancelBatchReports();

			if (DialogService.ServiceIsAvailable) {
				// The case counts as dirty only when it is not mid-load. That choice decides the
				// buttons: YES/NO/CANCEL to offer a save, otherwise OK/CANCEL.
				var dirty = CurrentCaseCl.Loading <= 0 && CurrentCaseCl.Instance.Dirty != RecordStatus.Clean;
				var sMsg =
					"The PHDwin economics engine has shut down unexpectedly and will be restarted automatically.";
				if (dirty) {
					sMsg += Environment.NewLine + "Save pending changes to the current case before continuing?";
				}

				sMsg += Environment.NewLine + "Press Close to exit PHDwin. " + Environment.NewLine +
				        "Please Contact technical support if this problem keeps occurring";
				var retVal = DialogService.Instance.ShowConfirmationDialog(
					sMsg,
					dirty ? "Save Changes?" : "Economics Engine",
					dirty ? PrivaraMessageBoxButtons.YesNoCancel : PrivaraMessageBoxButtons.OkCancel,
					dirty ? PrivaraMessageBoxModes.Question : PrivaraMessageBoxModes.Warning);

				// Whatever the dialog returns goes straight to the reconnect logic. NO closes the
				// window, YES saves first, and any other result just reconnects.
				_reconnectEcoEngine(retVal);
			}

			return false;
		}
		/// <summary>
		///     Handle event sent when a filter has been activated/deactivated
		///     so that user settings will be saved
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ea"></param>
		private bool OnFilterChanged(object sender, PhdEventArgs<string> ea) {
			// Ids of zero or less are ignored, so clearing a filter leaves the last saved FilterId
			// in place. The cast throws if Data is not a boxed int.
			if ((int)ea.Data <= 0) {
				return false;
			}

			CurrentUser.FilterId = (int)ea.Data;
			return false;
		}

		/// <summary>
		///     Handle event sent when a sort has been activated/deactivated
		///     so that user settings will be saved
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ea"></param>
		private bool OnSortChanged(object sender, PhdEventArgs<string> ea) {
			// Same rule as for filters: only positive sort ids are stored.
			if ((int)ea.Data <= 0) {
				return false;
			}

			CurrentUser.SortId = (int)ea.Data;
			return false;
		}

		/// <summary>
		///     Handle event ued when a press on Esc is entered with a case open to begin EndEdit operations on the form
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ea"></param>
		private bool OnCaseEndEdit(object sender, PhdEventArgs<string> ea) {
			// set the focus to null on any control in the active window to force hooked up dependencyproperties to update
			Keyboard.ClearFocus();

			//loop through active form and retrieve all cells and call endedit on each one
			EndEditModeOnActiveForm(Dm.ActivePane);
			if (Dm.ActivePane != null) {
				DesignTime.SetIsSelected(Dm.ActivePane, true);
			}
			Dm.ActivePane?.Focus();
			return false;
		}

		/// <summary>
		///     Handle event used to force form reload
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ea"></param>
		/// <returns></returns>
		private bool OnReloadForms(object sender, PhdEventArgs<string> ea)
		{
            if (FormsList.SearchableViewModel != null) {
                FormsList.SearchableViewModel.LoadData();
            }
            PrepareViews(true);

            OnFiscalModelTaxesChanged(sender, ea);

			// Each fiscal model pane is built while holding the lock on the case's FiscalTerms, so
			// other code locking the same object cannot change the terms mid-build. The lock is
			// released even if the build throws.
			foreach (var p in ViewManager.PanesInView.Where(x => x.AddedType == FormTypeEnum.NonGraph))
			{

				bool lockTaken = false;
				try
				{
					Monitor.Enter(CurrentCaseCl.Instance.FiscalTerms, ref lockTaken);

                    BuildFiscalTermForm(p);

				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(CurrentCaseCl.Instance.FiscalTerms);
				}
			}

			LogClExtension.GuiLogMsg(LogCl.Instance, "After Building FiscalTermForms");

            return true; 
        }

		/// <summary>
		///     Handle event sent when a case has been saved from forms
		/// </summary>
		private bool OnCaseSaved(object sender, PhdEventArgs<string> ea) {
			//fire an event to reload forms
			PhdEventMgrCl.EventManager.Fire("Case_ReloadForms", this,
				new PhdEventArgs<string>("Case Reload Forms", 0));

            //reload graphs with new scenario
            if (GraphList.SearchableViewModel != null) {
                GraphList.SearchableViewModel.LoadData();
            }
            return true;
		}

		/// <summary>
		///     Handle event sent when a new case has been loaded
		/// </summary>
		private bool OnCaseChanged(object sender, PhdEventArgs<string> ea) {
			// Case-change work is skipped while group economics is recompiling.
			if (GroupEconomicsViewModel.Instance.Recompiling) {
				return true;
			}

			try {
				MouseManager.SetCursor(true);

                if (FormsList.SearchableViewModel != null)
                {
                    FormsList.SearchableViewModel.LoadData();
                }

                var newcase = 0;
				if (ea.Data is string) {
					newcase = Convert.ToInt32(ea.Data);
				}
				else if (ea.Data is int) {
					newcase = (int)ea.Data;
				}

				// A case id of zero or less means no case, so open panes are closed. During batch
				// graph printing the handler returns early and leaves the panes and graphs as they
				// are.
				if (newcase <= 0) {
					if (GraphManager.ProcessingBatchGraphPrint) {
						return false;
					}

					ViewManager.ClosePanes();
				}

				// Save these before we reload the graphs.
				GraphManager.GetGraphsSelectionInfo(out var selectedGraphId, out var selectedGraphOrder,
					out var xDataPt, out var yDataPt);

				GraphManager.InitializeOnCaseChanged(newcase);

				GraphSettingsViewModel.Instance.ReadSettings();
				GraphsListViewModel.SetCurrentCaseId(newcase);

                if (GraphList.SearchableViewModel != null)
                {
                    GraphList.SearchableViewModel.LoadData();
                }

                PrepareViews(newcase > 0);

				LogClExtension.GuiLogMsg(LogCl.Instance, "After PrepareViews");

				LogClExtension.GuiLogMsg(LogCl.Instance, "Before Set RuntimeValues");

				OnFiscalModelTaxesChanged(sender, ea);

				LogClExtension.GuiLogMsg(LogCl.Instance, "After Set RuntimeValues");

				LogClExtension.GuiLogMsg(LogCl.Instance, "Before Building FiscalTermForms");


				foreach (var p in ViewManager.PanesInView.Where(x => x.AddedType == FormTypeEnum.NonGraph))
				{

					bool lockTaken = false;
					try
					{
						Monitor.Enter(CurrentCaseCl.Instance.FiscalTerms, ref lockTaken);

                        BuildFiscalTermForm(p);

					}
					finally
					{
						if (lockTaken)
							Monitor.Exit(CurrentCaseCl.Instance.FiscalTerms);
					}
				}

				LogClExtension.GuiLogMsg(LogCl.Instance, "After Building FiscalTermForms");

				LogClExtension.GuiLogMsg(LogCl.Instance, "Before Refreshing Graphs");
				var gps = ViewManager.PanesInView.Where(x => x.AddedType == FormTypeEnum.Graph).ToList();
				if (gps.Any()) {
					ProductionHistoryData.ClearGraphsProductionDataOnCaseChange();

					foreach (var gp in gps) {
						//selected info can be reset for new case so save the active selected info here for use after the refresh.
						if (!selectedGraphId.HasValue && !selectedGraphOrder.HasValue &&
						    gp.Pane != null) {
							if (gp.Pane.IsActivePane || gp.Pane.IsActiveDocument) {
								selectedGraphOrder = gp.ControlId;
							}
						}

						RefreshGraph(gp);
					}
				}

				GraphViewModel gv = null;

				// The graph to reselect is chosen by saved id first, then by order. If an id was
				// saved but no longer matches a graph, the first graph is used.
				if (selectedGraphId != null) {
					gv = GraphManager.GetGraphFromGraphId((int)selectedGraphId);
				}

				if (gv == null && selectedGraphOrder != null) {
					gv = GraphManager.GetGraphFromGraphOrder((int)selectedGraphOrder);
				}

				if (gv == null && selectedGraphId != null && GraphManager.Graphs.Any()) {
					gv = GraphManager.Graphs.First();
				}

				GraphManager.ClearCachedEcoStatusStruct();
				GraphManager.ReloadGraphsOnCaseChange(gv, xDataPt, yDataPt);

				LogClExtension.GuiLogMsg(LogCl.Instance, "After Refreshing Graphs");

				AppStatusBar.DataContext = AppStatusBarViewModel.AppStatusBarViewModelInstance;

				// Phase checks run only when a case is loaded. A deferred validation runs once and
				// clears its flag; otherwise the existing error list is shown.
				if (newcase > 0) {
					if (delayPhaseValidation) {
						delayPhaseValidation = false;
						ValidatePhase();
					}
					else {
						DisplayPhaseErrorList();
					}
				}
			}
			finally {
				// The busy cursor is reset in finally, so it clears on the early return and on
				// exceptions too.
				MouseManager.SetCursor(false);
			}

			return false;
		}
		/// <summary>
		///     Handle event after fiscal model configuration has changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ea"></param>
		// ReSharper disable once MemberCanBePrivate.Global
		public void OnFiscalModelTaxesChanged(object sender, PhdEventArgs<string> ea)
		{
			foreach (var p in ViewManager.PanesInView.Where(x => x.AddedType == FormTypeEnum.NonGraph))
			{
				// Only initialized edit forms get runtime values. A form pane that is not
				// initialized is disposed instead.
				var ucForm = p.Pane?.Content as UcEditForm;
				if (ucForm != null && ucForm.FormIsInitialized) {
					DesignTime.SetRuntimeValues(ucForm);
				}
				else
				{
					ucForm?.Dispose();
				}
			}
		}
		
		#endregion Methods
	}
}
