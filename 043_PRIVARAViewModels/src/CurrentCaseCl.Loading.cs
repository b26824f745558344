/*
 * Loads a case into the current-case view model by one of two paths: LoadWithoutThread on the
 * calling thread, or the _reLoadCase background worker, whose DoWork handler fetches the case and
 * whose completion handler opens it in the CaseEco engine. Both paths fetch the case through
 * _workCl.getCase, take the first work-list entry, clear the lists, then refresh classifications,
 * reservoir and eco status. Both finish by marking the record Clean, decrementing the shared
 * loading counter and calling CaseChanged. While that counter (PhdBaseCl<CurrentCaseCl>.Loading)
 * is above zero, CaseChanged, PartialCaseChanged and ListChanged return early, so every
 * IncrementLoading must be matched by a DecrementLoading. Ownership edits are pushed to the engine
 * one at a time and re-sorted by the engine's reversion order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.Core.Extensions;
using PRIVARA.ViewModels.Classes;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;
using PRIVARA.PhdSql.Tables.CurrentCase;
using System.Windows;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.ViewModels.GroupEconomics;
using System.Diagnostics;
using PRIVARA.Resources;
using PRIVARA.EventManager;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    public partial class CurrentCaseCl : PhdBaseCl<CurrentCaseCl>, System.ComponentModel.IDataErrorInfo, IIDCode, IHowItWorks
    {
        #region Methods
        /// <summary>
        /// Loads the case on the calling thread. It returns at once for a non-positive id, or while
        /// a background reload has set _loadingCaseId.
        /// </summary>
        public void LoadWithoutThread(int caseId)
        {
            if (caseId <= 0)
            {
                return;
            }

            if (_loadingCaseId > 0)
            {
                return;
            }

            // While the case list is still loading and a case is already current, the request is
            // not run now. The id is parked in _waitingCaseId and OnCaseListLoaded is removed and
            // re-added on the "CaseList_Loaded" event.
            if (CaseListViewModel.Instance.Loading && Instance.CaseId > 0)
            {
                _waitingCaseId = caseId;
                _waitingOnCaseList = true;
                _onCasListLoaded = OnCaseListLoaded;
                _lclEvent.removeEventHandler(_onCasListLoaded);
                _lclEvent.addEventItem("CaseList_Loaded", _onCasListLoaded);
                return;
            }

            // A non-primary qualifier shown in the status bar belongs to the old case, so it is
            // cleared before switching.
            if (AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier != null && AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier.IsPrimary == false)
            {
                AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier = null;
            }
            // Paired with DecrementLoading in the finally block below; until then, change
            // notifications from this class are suppressed.
            PhdBaseCl<CurrentCaseCl>.IncrementLoading();
            MouseManager.SetCursor(true);

            // The engine's interactive case must be closed when the phase configuration changed, a
            // refresh is forced, or the engine holds another case or scenario. Example: the engine
            // holds case 12 in scenario 3 and caseId is 15, so CloseCase(12, 3, 0) runs.
            if (ModelPhaseConfigurationViewModel.Instance.CurrentPhaseChanged || _isFromPhaseConfigChange || ForceRefresh || (CaseEco.Instance.InteractiveCase > 0 && (CurrentUser.ScenarioId != CaseEco.Instance.InteractiveScen || caseId != CaseEco.Instance.InteractiveCase)))
            {
                // A failed close is logged and thrown. The throw sits before the try below, so its
                // catch does not show the error dialog for it.
                if (CaseEco.Instance.InteractiveCase > 0 && CurrentUser.ScenarioId > 0 && !CaseEco.Instance.CloseCase(CaseEco.Instance.InteractiveCase, CurrentUser.ScenarioId, 0))
                {
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "CurrentCaseViewModel.LoadWithoutThread", new StackFrame(0, true).GetFileLineNumber(), "Current Case: " + CaseEco.Instance.InteractiveCase.ToString(CultureInfo.InvariantCulture) + @" - error closing case in EcoEngine " + Environment.NewLine + CaseEco.Instance.LastError);
                    throw new Exception("Current Case: " + CaseEco.Instance.InteractiveCase.ToString(CultureInfo.InvariantCulture) + @" - error closing case in EcoEngine " + Environment.NewLine + CaseEco.Instance.LastError);
                }
                // Reset so the next load does not force another close.
                _isFromPhaseConfigChange = false;
            }
            try
            {
                // getCase returning false makes the case read-only; the result itself is
                // discarded.
                _ = (IsReadOnly = !_workCl.getCase(caseId, ForceRefresh));
                // ForceRefresh is one-shot: it applies to this fetch only.
                ForceRefresh = false;
                // Reset to default first, so an empty work list does not leave the previous case's
                // row in _workStruc.
                _workStruc = default(PRIVARA.PhdSql.Tables.CaseCasesStruc);
                if (_workCl.CaseGenInfo.WorkList.Count > 0)
                {
                    _workStruc = _workCl.CaseGenInfo.WorkList[0];
                }
                ClearLists();
                UpdateClassifications();
                MouseManager.SetCursor(false);
                CommandManager.InvalidateRequerySuggested();
                _loadingCaseId = 0;
                // The case is opened only when the engine does not already hold this case and
                // scenario. If the open fails, the current case is cleared, but the refresh steps
                // below still run.
                if (CurrentUser.ScenarioId != CaseEco.Instance.InteractiveScen || caseId != CaseEco.Instance.InteractiveCase)
                {

                    if (CaseEco.Instance.OpenCase(caseId, CurrentUser.ScenarioId, 0, true) == false)
                    {
                        var airingsOut = "Database: " + CurrentUser.DatabaseName + "Case: " + caseId.ToString(CultureInfo.InvariantCulture) + @" Scenario: " + CurrentUser.ScenarioId.ToString(CultureInfo.InvariantCulture) + @" - error opening case in EcoEngine " + Environment.NewLine;
                        LogCl.Instance.GuiLogMsg(airingsOut + CaseEco.Instance.LastError, true, LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "LoadWithoutThread");
                        this.ClearCurrentCase();
                    }
                }

                if (CurrentUserClass.Instance.CurrentCaseId != caseId)
                {
                    CurrentUserClass.Instance.CurrentCaseId = caseId;
                }

                RaisePropertyChanged(nameof(WellboreCompletions));

                LoadPrms();
                FixReservoir();
                UpdateEcoStatus();
            }
            catch (Exception e)
            {
                // Any load failure clears the case and shows a detailed error. An exception from
                // the dialog itself is swallowed, so the method still returns normally.
                ClearCurrentCase();
                try
                {
                    DialogService.Instance.ShowDetailedError(
                        "Case: " + caseId.ToString(CultureInfo.InvariantCulture) + @" Scenario: " + CurrentUser.ScenarioId.ToString(CultureInfo.InvariantCulture) + Environment.NewLine + e.ExceptionInfo(true),
                        "Unable to Load Case: " + caseId.ToString(CultureInfo.InvariantCulture), "Close", "Failed to load the requested case", false);
                }
                catch
                {
                    // ignored
                }
                return;
            }
            finally
            {
                // Whatever the outcome, the loaded or cleared case starts as Clean.
                if (Dirty != RecordStatus.Clean)
                {
                    Dirty = RecordStatus.Clean;
                }
                PhdBaseCl<CurrentCaseCl>.DecrementLoading();
                // CaseChanged is queued at Loaded priority, so it runs after the current
                // dispatcher work. If another load has raised the counter by then, it does
                // nothing.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Loaded,
                    new DispatcherOperationCallback(delegate
                    {
                        CaseChanged();
                        return null;
                    }), null);
                caseNoteAdded = false;
            }
        }

        /// <summary>
        /// Passed to getCase and cleared after each fetch. In LoadWithoutThread it also forces the
        /// engine to close its interactive case.
        /// </summary>
        public bool ForceRefresh { get; set; }

        /// <summary>
        /// DoWork handler of _reLoadCase, running on the worker thread; e.Argument must be the
        /// boxed int case id. It raises the loading counter but does not lower it.
        /// ReLoadCaseBackgroundCompleted lowers it, so the counter stays raised from here until
        /// completion. Setting _loadingCaseId makes LoadWithoutThread ignore calls meanwhile.
        /// </summary>
        void ReLoadCaseBackground(object sender, DoWorkEventArgs e)
        {
            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackground", new StackFrame(0, true).GetFileLineNumber(),
                "ReloadCaseBackGround " + e.Argument?.ToString());
            PhdBaseCl<CurrentCaseCl>.IncrementLoading();
            var caseId = (int)e.Argument;
            _loadingCaseId = caseId;
            try
            {
                // Cancellation is checked both before and after the fetch. Setting e.Cancel makes
                // the completion handler restart with the newest waiting case.
                if (_reLoadCase.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // A non-positive id ends without a result, so the completion handler treats it as
                // success.
                if (caseId <= 0)
                {
                    return;
                }

                // The engine is closed for CurrentUser.CurrentCaseId, not for the engine's own
                // InteractiveCase.
                if (CaseEco.Instance.InteractiveCase > 0)
                {
                    CaseEco.Instance.CloseCase(CurrentUser.CurrentCaseId, CurrentUser.ScenarioId, 0);
                }
                // CaseLoadLock serializes the fetch together with the ForceRefresh reset.
                lock (CaseLoadLock)
                {
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackground", new StackFrame(0, true).GetFileLineNumber(), "Before Get Case " + e.Argument?.ToString());
                    _ = (IsReadOnly = !_workCl.getCase(caseId, ForceRefresh));
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackground", new StackFrame(0, true).GetFileLineNumber(), "After Get Case " + e.Argument?.ToString());
                    ForceRefresh = false;
                }

                if (_reLoadCase.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                _workStruc = default(PRIVARA.PhdSql.Tables.CaseCasesStruc);
                if (_workCl.CaseGenInfo.WorkList.Count > 0)
                {
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackground", new StackFrame(0, true).GetFileLineNumber(), "Before setting _workstruc" + e.Argument?.ToString());
                    _workStruc = _workCl.CaseGenInfo.WorkList[0];
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackground", new StackFrame(0, true).GetFileLineNumber(), "After setting _workstruc" + e.Argument?.ToString());
                }
                else if (CurrentUser.ProjectId > 0 && CurrentUser.ScenarioId > 0)
                {
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "CurrentCaseCl.ReloadCaseBackground", new StackFrame(0, true).GetFileLineNumber(),
                    @"_workStruc.CaseGenInfo is empty" + e.Argument?.ToString());


                }
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackground", new StackFrame(0, true).GetFileLineNumber(), "Before ClearLists" + e.Argument?.ToString());
                ClearLists();
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackground", new StackFrame(0, true).GetFileLineNumber(), "After ClearLists" + e.Argument?.ToString());

                // The user's current case is set here only if none is set yet. The completion
                // handler then opens CurrentUser.CurrentCaseId.
                if (CurrentUserClass.Instance.CurrentCaseId <= 0)
                {
                    CurrentUserClass.Instance.CurrentCaseId = caseId;
                }
            }
            catch (Exception m)
            {
                // Exceptions are turned into the "LoadFailed" result rather than reaching e.Error.
                e.Result = "LoadFailed";
                LogCl.Instance.GuiLogError(m);
            }
            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackground", new StackFrame(0, true).GetFileLineNumber(), "ReloadCaseBackGround Completed" + e.Argument?.ToString());
        }

        /// <summary>
        /// RunWorkerCompleted handler of _reLoadCase. When the worker was started from the UI
        /// thread, it runs on that thread. It opens the fetched case in the engine and refreshes
        /// the derived data.
        /// </summary>
        void ReLoadCaseBackgroundCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackgroundCompleted", new StackFrame(0, true).GetFileLineNumber(), "ReloadCaseBackGroundCompleted Started ");
            MouseManager.SetCursor(WaitCursor: false);
            try
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackgroundCompleted", new StackFrame(0, true).GetFileLineNumber(), "Before InvalidateRequerySuggested");
                CommandManager.InvalidateRequerySuggested();
                // On cancellation, or when requests were queued in WaitCases, only the last queued
                // id is loaded and the rest are dropped. Example: WaitCases holds 5, 8 and 11, so
                // case 11 is reloaded. The finally block still runs on this path; the restarted
                // DoWork raises the counter again for its own run.
                if (e.Cancelled || WaitCases.Any())
                {
                    int caseId;
                    lock (WaitCases)
                    {
                        caseId = WaitCases.Last().CaseId;
                        WaitCases.Clear();
                    }

                    MouseManager.SetCursor(WaitCursor: true);

                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackgroundCompleted", new StackFrame(0, true).GetFileLineNumber(), "Before _reLoadCase.RunWorkerAsync");
                    _reLoadCase.RunWorkerAsync(caseId);
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackgroundCompleted", new StackFrame(0, true).GetFileLineNumber(), "After _reLoadCase.RunWorkerAsync");
                    return;
                }

                // Cleared so LoadWithoutThread accepts requests again.
                _loadingCaseId = 0;
                // On failure, listeners receive VM_CaseChanged with case id 0.
                if (e.Error != null || ((string)e.Result) == "LoadFailed")
                {
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackgroundCompleted", new StackFrame(0, true).GetFileLineNumber(), "LoadFailed - " + (e.Error != null ? e.Error.Message : " Without Error"));
                    EventMgr.Fire("VM_CaseChanged", this, new PhdEventArgs<string>("VM_CaseChanged", 0));
                    return;
                }

                // Any case open in the engine is closed with its own scenario before the user's
                // current case is opened.
                if (CurrentUser.CurrentCaseId > 0)
                {
                    if (CaseEco.Instance.InteractiveCase > 0)
                    {
                        CaseEco.Instance.CloseCase(CaseEco.Instance.InteractiveCase, CaseEco.Instance.InteractiveScen, 0);
                    }

                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackgroundCompleted", new StackFrame(0, true).GetFileLineNumber(), "Before Open Case Scenario ");
                    // If the open fails, the record is marked Clean and the method returns; the
                    // finally block still runs.
                    if (CaseEco.Instance.OpenCase(CurrentUser.CurrentCaseId, CurrentUser.ScenarioId, 0, true) == false)
                    {
                        LogCl.Instance.GuiLogMsg(
                            "Current Case: " + CurrentUser.CurrentCaseId.ToString(CultureInfo.InvariantCulture) + @" - error opening scenario " + CurrentUser.ScenarioId.ToString(CultureInfo.InvariantCulture), true,
                            LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "ReLoadCaseBackgroundCompleted");
                        if (Dirty != RecordStatus.Clean)
                        {
                            Dirty = RecordStatus.Clean;
                        }
                        return;
                    }

                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackgroundCompleted", new StackFrame(0, true).GetFileLineNumber(), "After Open Case Scenario ");
                }
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackgroundCompleted", new StackFrame(0, true).GetFileLineNumber(), "Before Load PRMS");
                RaisePropertyChanged(nameof(WellboreCompletions));
                LoadPrms();
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackgroundCompleted", new StackFrame(0, true).GetFileLineNumber(), "Before Fix Reservoir ");
                FixReservoir();
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackgroundCompleted", new StackFrame(0, true).GetFileLineNumber(), "Before UpdateEcoStatus");
                UpdateEcoStatus();

            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception m)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "CurrentCaseCl.ReloadCaseBackgroundCompleted", new StackFrame(0, true).GetFileLineNumber(), m.ExceptionInfo(true));
                return;
            }
            finally
            {
                if (Dirty != RecordStatus.Clean)
                {
                    Dirty = RecordStatus.Clean;
                }
                PhdBaseCl<CurrentCaseCl>.DecrementLoading();
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackgroundCompleted", new StackFrame(0, true).GetFileLineNumber(), "Before Case Changed");

                CaseChanged();
                _isFromPhaseConfigChange = false;
                caseNoteAdded = false;
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.ReloadCaseBackgroundCompleted", new StackFrame(0, true).GetFileLineNumber(), "ReloadCaseBackGround Completed " + ((long)_timer.Elapsed.TotalMilliseconds).ToString());
                _timer.Stop();
            }
        }
        /// <summary>
        /// Only calls UpdateClassifications. In LoadWithoutThread, classifications are therefore
        /// updated twice.
        /// </summary>
        private void LoadPrms()
        {

            UpdateClassifications();
        }
        /// <summary>
        /// Presets the status to Unresolved with the default date and a zero value, then raises
        /// ReportDate. Because the struct is passed as out, the engine call replaces the preset
        /// whatever it returns. The preset therefore matters only to that first notification.
        /// </summary>
        private void UpdateEcoStatus()
        {
            _ecoStatusStruct = new EcoStatusStruct() { eclDate = CurrentUser.DefaultDate, ecoStatus = EcoStatus.Unresolved, discValue = 0.0 };
            RaisePropertyChanged(nameof(ReportDate));
            if (CaseEco.Instance.GetECLDate(CurrentUser.CurrentCaseId, CurrentUser.ScenarioId, 0, out _ecoStatusStruct) == false)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "CurrentCaseCl.UpdateEcoStatus", new StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
            }

            RaisePropertyChanged(nameof(EcoStatus));
            RaisePropertyChanged(nameof(Ecl));
            RaisePropertyChanged(nameof(EclLabel));
            RaisePropertyChanged(nameof(EclYears));
            RaisePropertyChanged(nameof(DiscValue));

            RaisePropertyChanged(nameof(IROR));
            RaisePropertyChanged(nameof(Payout));
            RaisePropertyChanged(nameof(ROI));
            // VM_CaseChanged is skipped once after a case-list delete; the flag is reset on every
            // call.
            if (IsFromCaseListDelete == false)
            {
                var args = new PhdEventArgs<string>("VM_CaseChanged", CurrentUser.CurrentCaseId);
                EventMgr.Fire("VM_CaseChanged", this, args);
            }
            IsFromCaseListDelete = false;
            
        }
        /// <summary>
        /// Does nothing while loading. RaisePropertyChanged(string.Empty) tells WPF bindings that
        /// all properties changed. A non-positive CaseId resets the user's current case to 0.
        /// Case_Changed fires only when this case matches the user's current case. VM_CaseLoaded
        /// fires only when the engine's interactive case matches as well.
        /// </summary>
        private void CaseChanged()
        {
            if (PhdBaseCl<CurrentCaseCl>.Loading > 0L)
                return;
            PartialCaseChanged();
            RaisePropertyChanged(nameof(MajorPhaseLabel));
            RaisePropertyChanged(nameof(ModelPhaseConfigLabel));
            RaisePropertyChanged(string.Empty);
            RaisePropertyChanged(nameof(Dirty));
            RaisePropertyChanged(nameof(StatusBarValues));
            RaisePropertyChanged(nameof(FiscalModelsIsIncremental));
            if (this.CaseId <= 0)
                CurrentUser.CurrentCaseId = 0;
            if (this.CaseId != CurrentUser.CurrentCaseId)
                return;
            PhdEventArgs<string> e = new PhdEventArgs<string>("Case_Changed", CurrentUser.CurrentCaseId);
            EventMgr.Fire("Case_Changed", this, e);
            if (CaseEco.Instance.InteractiveCase != CurrentUser.CurrentCaseId)
                return;
            PhdEventArgs<string> phdEventArgs = new PhdEventArgs<string>("VM_CaseLoaded", CurrentUser.CurrentCaseId);
            EventMgr.Fire("VM_CaseLoaded", this, phdEventArgs);
        }

        /// <summary>
        /// Reloads the start and kill dates and the maximum economic years, but not while the
        /// loading counter is raised.
        /// </summary>
        private void PartialCaseChanged()
        {
            if (PhdBaseCl<CurrentCaseCl>.Loading > 0L)
                return;
            LoadStartDate();
            LoadKillDate();
            UpdateMaxEcoYears();
        }
        /// <summary>
        /// Marks the record as Change when a child list reports an edit. It ignores changes during
        /// loading, sortOrder and IsExpanded changes, and records already marked Change. It also
        /// ignores senders implementing IDirty that are still loading. A null e passes the first
        /// check and can mark the record dirty.
        /// </summary>
        public void ListChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PhdBaseCl<CurrentCaseCl>.Loading > 0L || e != null && (e.PropertyName == "sortOrder" || e.PropertyName == "IsExpanded"))
                return;
            if (this.Dirty == RecordStatus.Change)
            {
                return;
            }
            if (sender is IDirty && ((IDirty)sender).IsLoading > 0L)
                return;
            this.Dirty = RecordStatus.Change;
        }
        /// <summary>
        /// Display-only property names are ignored. Any other change is converted to an ownership
        /// struct; an adjusted-ownership sender uses its parent ownership. The struct is pushed to
        /// the engine, the list is re-sorted, and the record is marked changed. A sender of any
        /// other type fails the cast with InvalidCastException.
        /// </summary>
        public void OwnershipListChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsExpanded" || e.PropertyName == "AdjOwnershipIsExpanded" || (e.PropertyName == "OwnershipBalanceVisibility" || e.PropertyName == "CumProductUom") || (e.PropertyName == "ProductLabel" || e.PropertyName == "CurrencySymbol" || (e.PropertyName == "Header" || e.PropertyName == "sortOrder") || e.PropertyName == "CumProductNdx"))
                return;
            PRIVARA.PhdSql.Tables.CaseOwnershipStruc adjInvestItm;
            if (sender is CaseAdjOwnershipCl)
                adjInvestItm = (PRIVARA.PhdSql.Tables.CaseOwnershipStruc)((CaseAdjOwnershipCl)sender).ParentOwnership;
            else
                adjInvestItm = (PRIVARA.PhdSql.Tables.CaseOwnershipStruc)(CaseOwnershipCl)sender;
            PRIVARA.Common.Interfaces.ICaseOwnership thisstruct = adjInvestItm;
            if (!PRIVARA.PHD.EcoEngine.CaseEco.Instance.UpdateOwnership(ref thisstruct, PRIVARA.PHD.EcoEngine.ActionType.Update))
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "CurrentCaseCl.OwnershipListChanged", new StackFrame(0, true).GetFileLineNumber(), PRIVARA.PHD.EcoEngine.CaseEco.Instance.LastError);
            this.SortOwnership();
            this.ListChanged(sender, e);
        }

        /// <summary>
        /// Skipped when blended ownership is enabled. Every row first gets Count + 1, so rows
        /// missing from the reversion order sort last; listed rows get their 1-based position.
        /// Example: with 3 rows and revList [7, 4], row 7 gets 1, row 4 gets 2, and the third row
        /// gets 4.
        /// </summary>
        private void SortOwnership()
        {
            if (GroupEconomicsViewModel.Instance.IsUseBlendedOwnershipEnabled)
            {
                return;
            }

            List<int> revList = new List<int>();

            this.OwnershipList.ForEach(x => x.sortOrder = this.OwnershipList.Count + 1);
            CaseEco.Instance.GetReversionOrder(out revList);

            for (int i = 0; i < revList.Count; i++)
            {
                int revOrd = revList[i];

                CaseOwnershipCl ownrRev = this.OwnershipList.FirstOrDefault(invst => invst.CaseOwnershipId == revOrd);
                if (ownrRev != null)
                {
                    ownrRev.sortOrder = i + 1;
                }
            }
        }

        /// <summary>
        /// Built lazily on first read. While IsLoading is above zero, a new empty collection is
        /// returned and not cached, so the real list is built on the first read after loading.
        /// </summary>
        public object CashTemplateList
        {
            get
            {
                if (_cashTemplateList == null)
                {
                    if (this.IsLoading > 0L)
                    {
                        return new SortableObservableCollection<ModelCashTemplateCl>();
                    }
                    this.BuildCashTemplateList();
                }
                return _cashTemplateList;
            }
        }

        #endregion
    }

}
