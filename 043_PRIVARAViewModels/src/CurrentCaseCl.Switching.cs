/*
 * Keeps the current case's screens, moves between rows of the case list, and runs the load and
 * save of the open case. Every move finds a row in CaseListCl.Instance.CaseListTable and reads the
 * case id from column 0. It then checks that GetCaseIndexById finds the id, fires "VM_LoadCase"
 * and then "CaseListSelection_Changed", and selects the id in CaseListViewModel. Save checks the
 * case and fires "Case_Saving", then hands off to _saveCase. _saveCase writes the edited lists
 * through _workCl between IncrementLoading and DecrementLoading. In its finally block it either
 * reloads the case or refreshes monthly history and notes in place. The lazily built screens
 * return null while Loading is above zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.IRR;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.IncRec;
using PRIVARA.ViewModels.ScenarioManager;

namespace PRIVARA.ViewModels
{
    public partial class CurrentCaseCl : PhdBaseCl<CurrentCaseCl>, IDataErrorInfo, IIDCode, IHowItWorks
    {
        #region Fields
        private bool _isFilled = true;
        private string _idCodefilterString = "";
        private int _filterDisplayMode = 2;
        private localEventCl _lclEvent = new localEventCl();
        private Stopwatch _timer = new Stopwatch();
        #endregion
        #region Properties

        /// <summary>
        /// Returns null while Loading is above zero. Otherwise it builds one Test-type production
        /// editor and reuses it on later reads. Setting null makes the next read build a new
        /// editor.
        /// </summary>
        public ProductionEditorViewModel TestProduction
        {
            get
            {
                if (Loading > 0)
                {
                    return null;
                }
                return _testProduction ?? (_testProduction = new ProductionEditorViewModel(ProductionEditorTypeEnum.Test));
            }
            set { _testProduction = value; }
        }

        /// <summary>
        /// The wellbore completions screen of the current case, made on first use.
        /// </summary>
        public WellboreCompletionViewModel WellboreCompletions
        {
            // Returns null while Loading is above zero; otherwise it builds and caches the screen
            // on the first read.
            get
            {
                if (Loading > 0)
                {
                    return null;
                }
                return _wellboreCompletions ?? (_wellboreCompletions = new WellboreCompletionViewModel());
            }
        }

        /// <summary>
        /// Builds the ownership view model on the first read. An alternate qualifier list in
        /// _altQualOwnershipList, when set, is returned in place of the case's own list.
        /// </summary>
        public SortableObservableCollection<CaseOwnershipCl> OwnershipList
        {
            get
            {
                if (_caseOwnershipList == null)
                {
                    // While IsLoading is above zero, a throwaway view model's list is returned and
                    // nothing is cached. The real list is then built on the first read after
                    // loading ends.
                    if (IsLoading > 0)
                    {
                        return new CaseOwnershipViewModel(OwnershipListChanged).WorkList;
                    }
                    _caseOwnershipList = new CaseOwnershipViewModel(OwnershipListChanged);
                    // Only a saved case (CaseId above zero) is filled from
                    // _workCl.CaseOwnershipList and sorted; for case 0 the list stays empty.
                    if (CaseId > 0)
                    {
                        _caseOwnershipList.WorkList = CaseOwnershipCl.BuildList(_workCl.CaseOwnershipList, OwnershipListChanged);
                        SortOwnership();
                    }
                }

                // The case's own list has still been built above at this point, so clearing
                // _altQualOwnershipList later makes reads fall back to it without a rebuild.
                if (_altQualOwnershipList != null)
                {
                    return _altQualOwnershipList;
                }


                return _caseOwnershipList.WorkList;
            }
            // Null resets to a new, empty ownership view model. Any other value replaces the work
            // list, creating the view model first if it is missing. A change notification is
            // raised in both cases.
            set
            {
                if (value == null)
                {
                    _caseOwnershipList = new CaseOwnershipViewModel(OwnershipListChanged);
                }
                else
                {
                    if (_caseOwnershipList == null)
                    {
                        _caseOwnershipList = new CaseOwnershipViewModel(OwnershipListChanged);
                    }
                    _caseOwnershipList.WorkList = value;
                }
                RaisePropertyChanged(nameof(OwnershipList));
            }
        }

        private DisplayPhaseConfig _emptyDisplayPhaseConfig = new DisplayPhaseConfig(string.Empty, 0, 0);
        private int _altQualClassSortNumber = -1;
        private int _altQualRsvClassSortNumber = -1;
        private int _altQualRsvCatSortNumber = -1;
        #endregion

        #region private members

        private object _hiwVisibility = new object();
        private double _investmentMasterHeight = 100d;
        #endregion

        #region Constructor
        /// <summary>
        /// Returns early in design mode or when no CurrentCaseClass instance exists. In that case
        /// _workCl, the memo commands, WaitCases and the reload worker all stay unset.
        /// </summary>
        public CurrentCaseCl()
        {
            if (IsDesignMode()) return;
            try
            {
                if (CurrentCaseClass.CurrentCaseClassInstance == null) return;
                _workCl = CurrentCaseClass.CurrentCaseClassInstance;
                WaitCases = new List<WaitCaseStruc>();
                AddCaseMemoCommand = new DelegateCommand(AddCaseMemoExecute);
                DeleteMemoCommand = new DelegateCommand<CaseNotesCl>(DeleteMemo);

                // The reload worker supports cancellation, and its DoWork and completion handlers
                // are hooked up here once per instance.
                _reLoadCase = new BackgroundWorker { WorkerSupportsCancellation = true };
                _reLoadCase.DoWork += ReLoadCaseBackground;
                _reLoadCase.RunWorkerCompleted += ReLoadCaseBackgroundCompleted;
            }
            catch (Exception ex)
            {
                // Any failure during setup is rethrown as a general exception, with the original
                // kept as the inner exception.
                throw new Exception("Something Broke loading the current case", ex);
            }
        }
        #endregion

        #region switching methods

        #region NextPrev
        /// <summary>
        /// Runs the PrevCase command only when its CanExecute allows it, so the command's own rules
        /// decide whether the move happens.
        /// </summary>
        public void MovePrevCase()
        {
            if (PrevCase.CanExecute(this))
            {
                PrevCase.Execute(this);
            }
        }

        /// <summary>
        /// Same guarded pattern as MovePrevCase, using the command that saves before moving back.
        /// </summary>
        public void MovePrevCaseandSave()
        {
            if (PrevAndSaveCase.CanExecute(this))
            {
                PrevAndSaveCase.Execute(this);
            }
        }
        /// <summary>
        /// Same guarded pattern, using the command that saves before moving forward.
        /// </summary>
        public void MoveNextCaseandSave()
        {
            if (NextAndSaveCase.CanExecute(this))
            {
                NextAndSaveCase.Execute(this);
            }
        }

        /// <summary>
        /// Finds the row of CurrentUser.CurrentCaseId by filtering on CaseCaseId and takes its
        /// position in Rows. It then moves to the row after it.
        /// </summary>
        public void MoveNextCase()
        {

            CaseListCl cl = CaseListCl.Instance;
            DataRow[] drmove = cl.CaseListTable.Select("CaseCaseId = '" + CurrentUser.CurrentCaseId.ToString(CultureInfo.InvariantCulture) + "'");
            int cPos = cl.CaseListTable.Rows.IndexOf(drmove[0]);

            // At the last row nothing happens. For example, with 5 rows and the current case at
            // index 4, 4 + 1 >= 5 returns.
            if ((cPos + 1) >= cl.CaseListTable.Rows.Count)
                return;

            DataRow drNew = cl.CaseListTable.Rows[cPos + 1];
            if (drNew == null)
            {
                ClearCurrentCase();
                return;
            }

            // Column 0 of a case list row holds the case id as an int.
            int caseId = drNew.Field<int>(0);
            // The events fire only when the id is found by GetCaseIndexById; otherwise the move is
            // silently dropped and the current case stays open.
            if (CaseListDataUtilities.Instance.GetCaseIndexById(caseId) >= 0)
            {
                // "VM_LoadCase" carries the new id first, then the selection event carries the id
                // as text, and finally the case list selects the id.
                EventMgr.Fire("VM_LoadCase", this, new PhdEventArgs<string>("Case Changing", caseId));
                var e = new PhdEventArgs<string>("CaseListSelection_Changed", drNew[0].ToString());
                EventMgr.Fire("CaseListSelection_Changed", this, e);
                CaseListViewModel.Instance.SelectCaseById(caseId, false);
            }
        }

        /// <summary>
        /// Moves to a row by position. Unlike MoveToCase, an index outside 0 to Count - 1 is
        /// ignored rather than clamped.
        /// </summary>
        public void MoveToCasebyIndex(int ndx)
        {

            CaseListCl cl = CaseListCl.Instance;
            if (ndx < 0 || ndx >= cl.CaseListTable.Rows.Count)
                return;

            DataRow drmove = cl.CaseListTable.Rows[ndx];
            if (drmove == null)
            {
                ClearCurrentCase();
                return;
            }

            // A blind row stands for other rows. The first row returned by GetCasesByBlind
            // replaces it, and when none comes back the current case is cleared.
            if (CaseListDataUtilities.Instance.RowIsBlind(drmove))
            {
                var BlindedCases = CaseListDataUtilities.Instance.GetCasesByBlind(drmove);
                if (BlindedCases.Any())
                {
                    drmove = BlindedCases.FirstOrDefault();
                }
                else
                {
                    ClearCurrentCase();
                    return;
                }
            }

            int caseId = drmove.Field<int>(0);
            if (CaseListDataUtilities.Instance.GetCaseIndexById(caseId) >= 0)
            {
                EventMgr.Fire("VM_LoadCase", this, new PhdEventArgs<string>("Case Changing", caseId));

                var e = new PhdEventArgs<string>("CaseListSelection_Changed", drmove[0].ToString());
                EventMgr.Fire("CaseListSelection_Changed", this, e);
                CaseListViewModel.Instance.SelectCaseById(caseId, false);
            }

        }

        /// <summary>
        /// Moves back from the given case id rather than from CurrentUser's case. At index 0, cPos
        /// - 1 is -1 and the method returns.
        /// </summary>
        public void MovePrevCase(int caseId)
        {
            CaseListCl cl = CaseListCl.Instance;
            DataRow[] drmove = cl.CaseListTable.Select("CaseCaseId = '" + caseId.ToString(CultureInfo.InvariantCulture) + "'");
            int cPos = cl.CaseListTable.Rows.IndexOf(drmove[0]);

            if ((cPos - 1) < 0)
                return;

            DataRow drNew = cl.CaseListTable.Rows[cPos - 1];
            if (drNew == null)
            {
                ClearCurrentCase();
                return;
            }

            var caseNewId = drNew.Field<int>(0);
            if (CaseListDataUtilities.Instance.GetCaseIndexById(caseNewId) >= 0)
            {
                EventMgr.Fire("VM_LoadCase", this, new PhdEventArgs<string>("Case Changing", caseNewId));
                var e = new PhdEventArgs<string>("CaseListSelection_Changed", drNew[0].ToString());
                EventMgr.Fire("CaseListSelection_Changed", this, e);
                CaseListViewModel.Instance.SelectCaseById(caseNewId, false);
            }
        }

        /// <summary>
        /// Skips the row lookup and uses the id as given. The id is turned to text with the
        /// invariant culture so that the selection event gets plain digits.
        /// </summary>
        public void MoveToCaseById(int pCaseId)
        {
            if (CaseListDataUtilities.Instance.GetCaseIndexById(pCaseId) >= 0)
            {
                EventMgr.Fire("VM_LoadCase", this, new PhdEventArgs<string>("Case Changing", pCaseId));
                var e = new PhdEventArgs<string>("CaseListSelection_Changed", pCaseId.ToString(CultureInfo.InvariantCulture));
                EventMgr.Fire("CaseListSelection_Changed", this, e);
                CaseListViewModel.Instance.SelectCaseById(pCaseId, false);
            }
        }

        /// <summary>
        /// An empty case list clears the current case. An index past the end is clamped to the last
        /// row; for example, with 3 rows ndx 7 becomes 2.
        /// </summary>
        public void MoveToCase(int ndx)
        {
            CaseListCl cl = CaseListCl.Instance;
            if (cl.CaseListTable.Rows.Count <= 0)
            {
                ClearCurrentCase();
                return;
            }

            if (ndx > cl.CaseListTable.Rows.Count - 1)
            {
                ndx = cl.CaseListTable.Rows.Count - 1;
            }
            DataRow drmove = cl.CaseListTable.Rows[ndx];

            if (drmove == null)
            {
                ClearCurrentCase();
                return;
            }

            var caseId = drmove.Field<int>(0);
            if (CaseListDataUtilities.Instance.GetCaseIndexById(caseId) >= 0)
            {
                EventMgr.Fire("VM_LoadCase", this, new PhdEventArgs<string>("Case Changing", caseId));
                var e = new PhdEventArgs<string>("CaseListSelection_Changed", drmove[0].ToString());
                EventMgr.Fire("CaseListSelection_Changed", this, e);
                CaseListViewModel.Instance.SelectCaseById(caseId, false);
            }

        }

        /// <summary>
        /// Resets the open case to an empty struct marked Clean and sets CurrentCaseId to 0. It
        /// then clears the lists, refreshes the bindings and clears the case shown in the status
        /// bar.
        /// </summary>
        public void ClearCurrentCase()
        {
            try
            {
                _workStruc = new CaseCasesStruc();
                _lclDirty = RecordStatus.Clean;
                CurrentUserClass.Instance.CurrentCaseId = 0;

                ClearLists();
                RaisePropertyChanged("");
                AppStatusBarViewModel.AppStatusBarViewModelInstance.ClearCurrentCase();
            }
            catch (Exception ex)
            {
                // Failures are logged with the scenario id in front and are not rethrown, so
                // callers carry on after a failed clear.
                var generalExceptionDetected = new Exception(CurrentUser.ScenarioId.ToString(CultureInfo.InvariantCulture) + " - exception thrown clearing current case. " + Environment.NewLine, ex);
                LogCl.Instance.GuiLogMsg(generalExceptionDetected.ExceptionInfo(), true);
            }
        }
        #endregion NextPrev

        #region Load/Save
        public void Load(int pCase, bool withoutThread = false, bool reloadGraphs = false)
        {
            // Verify case exists in current report filters. Mostly matters when search returns case with surface owners, but current
            // filters do not include surface owner reports.
            if (CaseListDataUtilities.Instance.GetCaseIndexById(pCase) < 0)
            {
                ClearCurrentCase();
                return;
            }

            MouseManager.SetCursor(true);

            // The main window, when it implements IReloadCase, is handed the id of the case open
            // now (not pCase) and the scenario. This happens before LoadWithoutThread reads pCase.
            IReloadCase pMain = System.Windows.Application.Current.MainWindow as IReloadCase;
            if (pMain != null)
            {
                pMain.ReloadCaseId(CurrentUserClass.Instance.CurrentCaseId, CurrentUserClass.Instance.ScenarioId, reloadGraphs);
            }
            LoadWithoutThread(pCase);
        }

        /// <summary>
        /// Returns true only when _saveCase finishes. It returns false if validation fails, no case
        /// is open (id 0 or less), or a load is still running. reopen reads the case again like
        /// pReloadCase; forceSave writes an unchanged case too; cancelUpdateGrid leaves the open
        /// monthly history as it is; suspendGraphList (like any save without a reload) leaves the
        /// graph list unread.
        /// </summary>
        public bool Save(bool pReloadCase = false, bool pWithoutThread = false, bool pReloadMonthly = true,
            bool forceSave = false, bool reopen = false, bool cancelUpdateGrid = false, bool suspendGraphList = false)
        {
            // reopen is folded into pReloadCase, and cancelUpdateGrid turns off the monthly
            // rebuild for this call.
            pReloadCase |= reopen;
            if (cancelUpdateGrid) pReloadMonthly = false;
            // forceSave marks a clean case as changed. _saveCase then writes it instead of taking
            // its shortcut for clean cases.
            if (forceSave && Dirty == RecordStatus.Clean) Dirty = RecordStatus.Change;
            bool caseSavedSuccessfully = false;
            // The case's own validation runs before anything else. The text shown comes from the
            // Error property.
            if (!IsValid)
            {
                DialogService.Instance.ShowMessage(Error, "Can't save the case with invalid or missing data.");
                return caseSavedSuccessfully;
            }

            // Wellbore completions are checked only if that screen was ever built in this session.
            if (_wellboreCompletions != null && !_wellboreCompletions.IsValid)
            {
                DialogService.Instance.ShowMessage("Verify that the Wellbore Completions form is valid.", "Error");
                return caseSavedSuccessfully;
            }

            try
            {
                // _workCl is taken again from the shared CurrentCaseClass instance so that the
                // save writes the same object the rest of the program holds.
                _workCl = CurrentCaseClass.CurrentCaseClassInstance;
                IReloadCase pMain = System.Windows.Application.Current.MainWindow as IReloadCase;

                if (CurrentUserClass.Instance.CurrentCaseId <= 0)
                {
                    return caseSavedSuccessfully;
                }

                if (Loading > 0)
                {
                    return caseSavedSuccessfully;
                }

                // For an interactive case, the main window is told the current case and scenario
                // with graph reload off before saving starts.
                if (pMain != null && CaseEco.Instance.InteractiveCase > 0)
                {
                    pMain.ReloadCaseId(CurrentUserClass.Instance.CurrentCaseId, CurrentUserClass.Instance.ScenarioId, false);
                }
                Instance.EventMgr.Fire("Case_Saving", this, new PhdEventArgs<string>("Case Saving", CurrentUserClass.Instance.CurrentCaseId));

                caseSavedSuccessfully = _saveCase(pReloadCase, pWithoutThread, pReloadMonthly);
            }
            catch (PhdDuplicateException de)
            {
                DialogService.Instance.ShowExceptionError(de, "Case Save Error");
            }
            catch (Exception ex)
            {
                // Exceptions whose message contains "Error Code -> 1477" go back to the caller.
                // All others are logged and Save returns false.
                if (ex.Message.Contains("Error Code -> 1477"))
                {
                    throw;
                }
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "CurrentCaseCl.Save", new StackFrame(0, true).GetFileLineNumber(), ex);
            }
            return caseSavedSuccessfully;
        }

        /// <summary>
        /// Asks the user whether to save; Cancel is offered only when pCancel is true. Only Yes
        /// leads to a save, on the threaded path with pReload passed on. The chosen action is
        /// returned whether or not that save succeeded.
        /// </summary>
        public SaveActions RequestSave(bool pCancel = false, string overrideMessage = null, bool pReload = false)
        {
            SaveActions action = SaveActions.Save;

            string message = string.IsNullOrEmpty(overrideMessage)
                ? UIResources.CaseSaveConfirmation
                : overrideMessage;

            switch (DialogService.Instance.ShowConfirmationDialog(message, UIResources.DialogConfirmationTitle, pCancel ? PrivaraMessageBoxButtons.YesNoCancel : PrivaraMessageBoxButtons.YesNo))
            {
                case PrivaraDialogResults.Yes:
                    action = SaveActions.Save;
                    break;
                case PrivaraDialogResults.No:
                    action = SaveActions.No;
                    break;
                case PrivaraDialogResults.Cancel:
                    action = SaveActions.Cancel;
                    break;
            }

            switch (action)
            {
                case SaveActions.Save:
                    Instance.Save(pReload, false);
                    break;

                case SaveActions.Cancel:
                    break;

                case SaveActions.No:
                    break;
            }

            return action;
        }

        /// <summary>
        /// Asks about saving before a phase configuration change but does not save; the caller acts
        /// on the returned choice. An invalid case shows the error and returns No, and a clean case
        /// returns No without asking.
        /// </summary>
        public SaveActions RequestSavePhaseConfig(string phaseConfigLabel, bool editProducts = false, bool showCancel = true)
        {
            if (!Instance.IsValid)
            {
                DialogService.Instance.ShowMessage(Instance.Error, "Can't save the case with invalid or missing data.");
                return SaveActions.No;
            }

            if (Instance.Dirty == RecordStatus.Clean)
            {
                return SaveActions.No;
            }

            SaveActions action = SaveActions.Save;
            // The phase configuration label fills the standard message. When editProducts is true,
            // a fixed message is used instead.
            string message = string.Format(UIResources.CasePhaseConfigSaveConfirmation, phaseConfigLabel);
            if (editProducts)
            { message = UIResources.PhaseConfigSaveConfirmation; }

            switch (DialogService.Instance.ShowConfirmationDialog(message, UIResources.DialogConfirmationTitle, showCancel ? PrivaraMessageBoxButtons.YesNoCancel : PrivaraMessageBoxButtons.YesNo))
            {
                case PrivaraDialogResults.Yes:
                    action = SaveActions.Save;
                    break;
                case PrivaraDialogResults.No:
                    action = SaveActions.No;
                    break;
                case PrivaraDialogResults.Cancel:
                    action = SaveActions.Cancel;
                    break;
            }
            return action;
        }

        /// <summary>
        /// Writes the edited parts of the open case through _workCl. The Loading counter is raised
        /// for the whole write and lowered again in finally.
        /// </summary>
        private bool _saveCase(bool pReloadCase = true, bool pWithoutThread = false, bool pReloadMonthly = true)
        {
            bool caseSavedSuccessfully = false;
            try
            {
                IncrementLoading();

                // A clean case only marks its product streams Clean and fires "Case_Saved". The
                // finally block below still runs on this early return, so reload, notes and static
                // variable steps still happen.
                if (Dirty == RecordStatus.Clean)
                {
                    _workCl.CaseProductStreamList.ForEach(x => x.Status = RecordStatus.Clean);
                    EventMgr.Fire("Case_Saved", this, new PhdEventArgs<string>("Case Saved", _loadingCaseId));
                    return true;
                }

                // A blank field or reservoir is filled from the active field and reservoir labels,
                // or "Unknown" when none is active.
                if (string.IsNullOrEmpty(Field) || string.IsNullOrEmpty(Reservoir))
                {
                    var caseFieldsViewModel = CaseFieldsViewModel.Instance; // case field changes blank out when going back to summary tree
                    Field = caseFieldsViewModel.ActiveField != null ? caseFieldsViewModel.ActiveField.Label : "Unknown";
                    Reservoir = caseFieldsViewModel.ActiveReservoir != null ? caseFieldsViewModel.ActiveReservoir.Label : "Unknown";
                }

                // A pending delete is copied into the struct before it replaces the first
                // CaseGenInfo row, so the delete reaches setCase.
                if (Dirty == RecordStatus.Delete)
                {
                    _workStruc.Status = Dirty;
                }
                _workCl.CaseGenInfo.WorkList[0] = _workStruc;

                // Id codes are written only if their list was built. Changed entries with
                // CaseIdCodeEntryId 0 are new and are marked Insert, then each is stored back into
                // CaseIdCodesList.
                if (_idCodesList != null)
                {
                    IdCodesView.Refresh();
                    foreach (var workClass in _idCodesList.WorkList.Where(workClass => workClass.Dirty != RecordStatus.Clean))
                    {
                        if (workClass.CaseIdCodeEntryId == 0)
                        {
                            workClass.Dirty = RecordStatus.Insert;
                        }
                        var idCode = (CaseIdCodeEntryStruc)workClass;
                        _workCl.CaseIdCodesList[idCode] = idCode;
                    }
                }

                // Static variables are saved only when the list exists, has entries and reports
                // ListDirty.
                if (MctStaticVariablesViewModel.Instance.WorkList != null && MctStaticVariablesViewModel.Instance.WorkList.Any() && MctStaticVariablesViewModel.Instance.ListDirty)
                {
                    MctStaticVariablesViewModel.Instance.Save();
                }

                ModelTrancheList.Save();
                ModelBalancePoolList.Save();

                ModelDepreciationPoolList.Save();

                // Changed formulas of each cash template are checked against the engine only for
                // an interactive case. A failed check is logged with LastError and saving goes on.
                for (int ctlistndx = 0; ctlistndx < _workCl.CashTemplateList.Count; ctlistndx++)
                {
                    var dirtyFormulasList = _workCl.CashTemplateList[ctlistndx].FormulaList.Where(x => x.Status == RecordStatus.Change).ToList();
                    if (dirtyFormulasList.Any())
                    {
                        for (var i = 0; i < dirtyFormulasList.Count(); i++)
                        {
                            int retVal;
                            IModelCashFormula workStruc = dirtyFormulasList[i];
                            if (CaseEco.Instance.InteractiveCase > 0 && !CaseEco.Instance.ValidateCashFormula(ref workStruc, out retVal))
                            {
                                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "CurrentCaseViewModel._saveCase", new StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
                            }
                        }
                    }
                }
                // setCase writes the case, and the volume multipliers are written after it.
                _workCl.setCase();
                _workCl.WriteVolumeMultipliers();

                // For an interactive case, each cash template is pushed to the engine as an
                // update, and failures are logged without stopping the save.
                if (CaseEco.Instance.InteractiveCase > 0)
                {
                    foreach (var item in _workCl.CashTemplateList)
                    {
                        if (!CaseEco.Instance.UpdateCashTemplate(item, ActionType.Update))
                        {
                            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "CurrentCaseViewModel._saveCase", new StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
                        }
                    }
                }


                // Cash templates are read again with true, and then the case list and both
                // creation forms refresh their copy of the current case.
                CurrentCaseClass.CurrentCaseClassInstance.getCashTemplates(true);
                CaseListViewModel.Instance.UpdateCurrentCaseData();
                IncrementalCreationFormVM.UpdateCurrentCaseData();
                RecompletionCreationFormVM.UpdateCurrentCaseData();

                // The engine is told of the save and "Case_Saved" fires only for an interactive
                // case. A non-interactive save still counts as successful.
                if (CaseEco.Instance.InteractiveCase > 0)
                {
                    CaseEco.Instance.CaseSaved(); //saving the case makes a call to the EconWrapper to notify the case is saved.
                    EventMgr.Fire("Case_Saved", this, new PhdEventArgs<string>("Case Saved", _loadingCaseId));
                }
                caseSavedSuccessfully = true;
            }
            catch (PhdDuplicateException)
            {
                DialogService.Instance.ShowMessage(UIResources.GroupEcoDupCaseSaveErrorMessage, "Error");
                pReloadCase = pWithoutThread = true;
            }
            catch (Exception ex)
            {
                pReloadCase = pWithoutThread = true;
                // The reload flags are set before the 1477 rethrow, so finally still reloads the
                // case on that path too.
                if (ex.Message.Contains("Error Code -> 1477"))
                {
                    throw;
                }
                // Other failures are logged at Info level and shown to the user, and the method
                // returns false.
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "CurrentCaseViewModel._saveCase", new StackFrame(0, true).GetFileLineNumber(), ex);
                DialogService.Instance.ShowExceptionError(ex);
            }
            finally
            {
                DecrementLoading();
                Dirty = RecordStatus.Clean;
                _workStruc.Status = RecordStatus.Clean;
                if (_wellboreCompletions != null) _wellboreCompletions.CaseSavedSuccessfully();

                // Ownership is cached before the reload. Then the case is read synchronously, or
                // through Load, which first clears the case if the list filters no longer show it.
                if (pReloadCase)
                {
                    CacheOwnership();

                    if (pWithoutThread)
                    {
                        LoadWithoutThread(CaseId);
                    }
                    else
                    {
                        LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "CurrentCaseCl._saveCase", new StackFrame(0, true).GetFileLineNumber(), "Loading Case " + CaseId);
                        Load(CaseId);
                    }
                    caseNoteAdded = false;
                }
                else
                {
                    // Without a reload, monthly history is rebuilt only when requested, the case
                    // is interactive and the monthly form is open.
                    if (pReloadMonthly && CaseEco.Instance.InteractiveCase > 0 && MonthlyProduction.FormIsOpen)
                    {
                        MonthlyProduction.RebuildData(false);
                        EventMgr.Fire("Case_MonthlyHistoryLoaded", this, new PhdEventArgs<string>("Case Monthly History Loaded", CaseId));
                    }

                    // Notes added since the last save are refreshed from _workCl and the flag is
                    // reset.
                    if (caseNoteAdded)
                    {
                        UpdateNotes(_workCl.CaseNotesList);
                        caseNoteAdded = false;
                    }

                    Instance.ResetStaticVariables();
                }
            }
            return caseSavedSuccessfully;
        }
        #endregion

        #endregion

        #region CashTemplateList

        /// <summary>
        /// For an alternate qualifier, building the template list is handed to
        /// FiscalModelsClassViewModel.
        /// </summary>
        private void BuildCashTemplateList(QualifierStatusBarCl qual)
        {
            FiscalModelsClassViewModel.Instance.BuildAltCashTemplateList(qual);
        }

        /// <summary>
        /// Builds the list of cash templates linked to the open case. It starts with a new empty
        /// collection, so with no case instance or no CaseGenInfo rows the result is empty.
        /// </summary>
        private void BuildCashTemplateList()
        {
            _cashTemplateList = new SortableObservableCollection<ModelCashTemplateCl>();

            if (CurrentCaseClass.CurrentCaseClassInstance == null || CurrentCaseClass.CurrentCaseClassInstance.CaseGenInfo.WorkList.Count <= 0)
            {
                return;
            }

            //check the ModelUsageList DB for currentCaseId to ascertain which templates have been linked
            CurrentCaseClass.CurrentCaseClassInstance.getCashTemplates(false); // read all Cash Templates since being used to build list
            bool setLinkedTemplateCaseSpecific = false;
            // The Loading counter of ModelCashTemplateCl is raised while templates are converted
            // and changed, and lowered once the loop ends.
            PhdBaseCl<ModelCashTemplateCl>.IncrementLoading();
            foreach (ModelCashTemplateStruc mctStrc in CurrentCaseClass.CurrentCaseClassInstance.CashTemplateList.ToList())
            {
                var mctCl = (ModelCashTemplateCl)mctStrc;
                // A template is linked when IsTemplateInList finds its id, and its formulas are
                // sorted by label.
                mctCl.IsLinked = CurrentCaseClass.CurrentCaseClassInstance.IsTemplateInList(mctCl.ModelCashTemplateId);
                mctCl.CashFormulaList.Sort(s => s.Label);
                if (!mctCl.IsPublished) // the template is Case Specific i.e. not published
                {
                    if (setLinkedTemplateCaseSpecific) continue; // only one Case Specific template allowed
                    // The first unpublished template is renamed and always linked. For example,
                    // with A (published, linked), B (unpublished) and C (unpublished, linked), the
                    // list is A then B labeled "Case Specific", and C is left out.
                    mctCl.Label = "Case Specific";
                    mctCl.IsLinked = true;
                    setLinkedTemplateCaseSpecific = true;
                }
                if (mctCl.IsLinked)
                {
                    _cashTemplateList.Add(mctCl);
                }
            }

            PhdBaseCl<ModelCashTemplateCl>.DecrementLoading();
        }

        #endregion

        #region CaseOwnerships
        /// <summary>
        /// The ownership is sent to the engine as an add only for an interactive case. A failure
        /// there is logged, and the ownership is still added to _workCl.CaseOwnershipList.
        /// </summary>
        public void AddNewOwnership(CaseOwnershipCl pOwnership)
        {
            var data = (CaseOwnershipStruc)pOwnership;
            ICaseOwnership co = data;
            if (CaseEco.Instance.InteractiveCase > 0 && !CaseEco.Instance.UpdateOwnership(ref co, ActionType.Add))
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "CurrentCaseViewModel.AddNewOwnership", new StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
            }

            _workCl.CaseOwnershipList.Add(data);
        }
        #endregion
    }
}
