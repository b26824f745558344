/*
 * Provides the current-case view-model logic for ownership deletion, qualifier switching,
 * validation and phase configuration, plus two row view-models for volume multipliers and
 * cut-offs. Ownership and reserve data can be shown for an alternate qualifier instead of the
 * primary one: alternate lists and sort numbers are held in separate fields and cleared to bring
 * the primary data back. Saving and phase changes depend on the shared Instance's Dirty status and
 * on the Error text that the IDataErrorInfo members build. Both row classes read and write through
 * a wrapped table record, and their delete commands call back into CurrentCaseCl.Instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using EcoIface;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.CaseList;

namespace PRIVARA.ViewModels
{
    public partial class CurrentCaseCl : PhdBaseCl<CurrentCaseCl>, IDataErrorInfo, IIDCode, IHowItWorks
    {
        #region Public Properties

        #region Ownership
        /// <summary>
        /// Removes one ownership row from the case. When an interactive case is active, the engine
        /// is asked first; an engine failure is only logged with its LastError, and the local
        /// removal still goes ahead. A row still marked Insert was never stored, so it is dropped
        /// from the work list; any other row is kept but flagged Delete. The case is then marked
        /// changed, and the row leaves the bound OwnershipList in both cases.
        /// </summary>
        public void DeleteOwnership(CaseOwnershipCl pOwnership)
        {
            // The cast yields the wrapped record, which serves both as the engine interface value
            // and as the item removed from the work list.
            var owner = (CaseOwnershipStruc)pOwnership;
            // UpdateOwnership takes its argument by ref, so it needs a local variable of the exact
            // interface type.
            ICaseOwnership invst = owner;
            // Because && short-circuits, the engine is never called when InteractiveCase is zero
            // or negative.
            if ((PRIVARA.PHD.EcoEngine.CaseEco.Instance.InteractiveCase > 0) && (!CaseEco.Instance.UpdateOwnership(ref invst, ActionType.Delete)))
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "CurrentCaseViewModel.DeleteOwnership",
                    new StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
            }
            if (pOwnership.Dirty == RecordStatus.Insert)
            {
                _workCl.CaseOwnershipList.Remove(owner);
            }
            else
            {
                pOwnership.Dirty = RecordStatus.Delete;
            }
            Instance.Dirty = RecordStatus.Change;

            OwnershipList.Remove(pOwnership);
        }

        /// <summary>
        /// Does nothing while _caseOwnershipList is null, for example after a reload has discarded
        /// it in DisplayAlternateQualifier.
        /// </summary>
        private void CacheOwnership()
        {
            if (_caseOwnershipList != null)
            {
                CaseOwnershipCl.CacheCaseOwnershipStates(_caseOwnershipList.WorkList);
            }
        }

        #endregion

        #region Private Events
        /// <summary>
        /// Copies the forecast has-data qualifier to primary and then can move to another case. An
        /// invalid case is refused, and the user sees the combined Error text. Pending edits are
        /// saved before the copy, so the copy runs against a case with no unsaved changes.
        /// </summary>
        private void SetForecastPrimQualExecute(SetPrimQualEnum option)
        {
            if (!Instance.IsValid)
            {
                DialogService.Instance.ShowMessage(Instance.Error, "Can't save the case with invalid or missing data.", false, null, null, PrivaraMessageBoxModes.Warning, null);
                return;
            }
            if (Instance.Dirty != RecordStatus.Clean)
                Instance.Save();
            // A null or empty result means there is nothing new to show, so the case list's
            // Projections column is updated only when JSON comes back.
            string catsJson = _workCl.CopyForecastHasDataQualifierToPrimary();
            if (!string.IsNullOrEmpty(catsJson))
            { 
                CaseListViewModel.Instance.UpdateCurrentCaseColumn("Projections", catsJson);
            }

            // Only the two listed options navigate; any other option leaves the user on the
            // current case after the copy.
            switch (option)
            {
                case SetPrimQualEnum.CopySaveAdvance:
                    Instance.MoveNextCase();
                    break;
                case SetPrimQualEnum.CopySaveNextCaseNoPrimary:
                    int newcaseindex = PRIVARA.PhdSql.CaseList.CaseListCl.Instance.findNextCaseHasDataQualNotPrimary(CaseId);
                    // The index must lie strictly between 0 and the row count. With 10 rows, 0 and
                    // 10 are rejected and 3 is accepted, so an out-of-range result causes no move.
                    if (newcaseindex > 0 && newcaseindex < CaseListViewModel.Instance.ClTableData.Rows.Count)
                        Instance.MoveToCasebyIndex(newcaseindex);
                    break;
            }
        }

        /// <summary>
        /// Handle when the info model changed its display qualifier
        /// </summary>
        /// <param name="sender">the object that fired the event</param>
        /// <param name="ea">qualifier that triggered the event</param>
        private void OnDisplayQualifierChanged(object sender, PhdEventArgs<string> ea)
        {
            // Events whose payload is missing or is not a qualifier status bar entry are ignored.
            if (ea.Data == null) return;
            var qual = ea.Data as PRIVARA.ViewModels.ScenarioManager.QualifierStatusBarCl;
            if (qual == null) return;
            DisplayAlternateQualifier(qual);
        }
        /// <summary>
        /// Same filtering as OnDisplayQualifierChanged, but passes reload so that cached primary
        /// lists are discarded as well.
        /// </summary>
        private void OnReloadQualifier(object sender, PhdEventArgs<string> ea)
        {
            if (ea.Data == null) return;
            var qual = ea.Data as PRIVARA.ViewModels.ScenarioManager.QualifierStatusBarCl;
            if (qual == null) return;
            DisplayAlternateQualifier(qual, reload: true);
        }
        /// <summary>
        /// Switches the displayed ownership, reserve classification or static-variable data to the
        /// given qualifier, or back to primary. The cases run between the start and end of the
        /// mouse transaction.
        /// </summary>
        public void DisplayAlternateQualifier(PRIVARA.ViewModels.ScenarioManager.QualifierStatusBarCl qual, bool reload = false)
        {
            MouseManager.StartTransactionND();
            switch (qual.QualifierType)
            {
                case CorpQualifierTypeEnum.HasInvestment:
                    // For the primary qualifier the alternate list is set to null, and no
                    // alternate ownership list is held. A reload also drops the cached primary
                    // list.
                    _altQualOwnershipList = qual.IsPrimary ? null : CaseOwnershipCl.BuildList(qual);
                    if (reload) _caseOwnershipList = null;
                    RaisePropertyChanged("OwnershipList");
                    break;
                case CorpQualifierTypeEnum.HasReserves:
                    if (qual.IsPrimary)
                    {
                        // -1 marks that no alternate reserve classification is held. The default
                        // branch relies on this value to decide whether a reset and notification
                        // are needed.
                        _altQualRsvCatSortNumber = -1;
                        _altQualClassSortNumber = -1;
                        _altQualRsvClassSortNumber = -1;
                    }
                    else
                    {
                        // Reads the qualifier's PRMS values from its work record into the three
                        // alternate sort-number fields.
                        var prms = CurrentCaseClass.CurrentCaseClassInstance.readCasePRMS(qual._workStruc);
                        _altQualRsvCatSortNumber = prms.subcategoryId;
                        _altQualClassSortNumber = prms.classificationId;
                        _altQualRsvClassSortNumber = prms.categoryId;
                    }
                    PrmsQualChanged();
                    break;
                case CorpQualifierTypeEnum.HasStaticVariables:
                    // Runs when a non-primary qualifier is chosen, when returning to primary while
                    // an alternate list is shown, or on reload. Choosing primary again with no
                    // alternate list and no reload skips the form reload entirely.
                    if (!qual.IsPrimary || _altStaticVariablesList != null || reload)
                    {
                        if (qual.IsPrimary)
                        {
                            BuildCashTemplateList(null);
                            _altStaticVariablesList = null;
                            if (reload) _staticVariablesList = null;
                        }
                        else
                        {
                            // A fresh collection is built on each switch and filled by casting
                            // every override read for this qualifier id.
                            _altStaticVariablesList = new SortableObservableCollection<CaseOverStaticVarCl>();
                            CurrentCaseClass.CurrentCaseClassInstance.ReadCaseOverrides(qual.QualifierId)
                                .ForEach(c => _altStaticVariablesList.Add((CaseOverStaticVarCl)c));
                            BuildCashTemplateList(qual);
                        }
                        // After either path, the forms are told to reload, and both bound lists
                        // are announced as changed.
                        PhdEventMgrCl.EventManager.Fire<PhdEventArgs<string>>("Case_ReloadForms", this, new PhdEventArgs<string>("Case Reload Forms", 0));
                        RaisePropertyChanged("StaticVariablesList");
                        RaisePropertyChanged("CashTemplateList");
                    }
                    break;
                // Any other qualifier type clears whatever alternate state is still set. Each part
                // raises its notification only if it actually held something, which avoids
                // needless UI refreshes.
                default:
                    if (_altQualOwnershipList != null)
                    {
                        _altQualOwnershipList.Clear();
                        _altQualOwnershipList = null;
                        RaisePropertyChanged("OwnershipList");
                    }
                    if (_altStaticVariablesList != null)
                    {
                        _altStaticVariablesList.Clear();
                        _altStaticVariablesList = null;
                        RaisePropertyChanged("StaticVariablesList");
                    }
                    if (_altQualRsvCatSortNumber != -1)
                    {
                        _altQualRsvCatSortNumber = -1;
                        _altQualClassSortNumber = -1;
                        _altQualRsvClassSortNumber = -1;
                        PrmsQualChanged();
                    }
                    break;
            }
            MouseManager.EndTransaction();
        }
        /// <summary>
        /// Announces all nine bindings of the three reserve levels (classification, category,
        /// subcategory), each with its number, label and selected index, so the UI re-reads
        /// whichever source is now active.
        /// </summary>
        private void PrmsQualChanged()
        {
            RaisePropertyChanged("ClassSortNumber");
            RaisePropertyChanged("ClassSortLabel");
            RaisePropertyChanged("SelectedClassificationIndex");
            RaisePropertyChanged("RsvClassSortNumber");
            RaisePropertyChanged("RsvClassLabel");
            RaisePropertyChanged("SelectedCategoriesIndex");
            RaisePropertyChanged("RsvCatSortNumber");
            RaisePropertyChanged("RsvCatLabel");
            RaisePropertyChanged("SelectedSubCategoriesIndex");
        }

        #endregion

        #endregion //Public Properties

        #region Public Commands
        /// <summary>
        /// The commands are static and created on first read, so every CurrentCaseCl instance
        /// shares the same command objects.
        /// </summary>
        public static PreviousBookmarkCommand PrevBookmark => _prevBookmark ?? (_prevBookmark = new PreviousBookmarkCommand());

        public static NextBookmarkCommand NextBookmark => _nextBookmark ?? (_nextBookmark = new NextBookmarkCommand());

        public static NextCaseCommand NextCase => _nextCase ?? (_nextCase = new NextCaseCommand());

        public static PreviousCaseCommand PrevCase => _prevCase ?? (_prevCase = new PreviousCaseCommand());

        /// <summary>
        /// This is a separate NextCaseCommand from NextCase, with AutoSave set, so plain and
        /// auto-saving navigation can be bound at the same time.
        /// </summary>
        public static NextCaseCommand NextAndSaveCase
        {
            get
            {
                if (_nextAndSaveCase == null)
                {
                    _nextAndSaveCase = new NextCaseCommand {AutoSave = true};
                }
                return _nextAndSaveCase;
            }
        }

        public static PreviousCaseCommand PrevAndSaveCase
        {
            get
            {
                if (_prevAndSaveCase == null)
                {
                    _prevAndSaveCase = new PreviousCaseCommand {AutoSave = true};
                }
                return _prevAndSaveCase;
            }
        }

        public static CaseSaveCommand SaveCase => _saveCaseCommand ?? (_saveCaseCommand = new CaseSaveCommand());

        public static CaseRestoreCommand RestoreCase => _restoreCaseCommand ?? (_restoreCaseCommand = new CaseRestoreCommand());

        #endregion

        #region IDataErrorInfo
        /// <summary>
        /// With no case loaded (CaseId zero or less), the result is empty, so IsValid is true.
        /// Otherwise the four column messages are joined with no separator. For example, an empty
        /// name and RsvCatSortNumber 0 give "Please enter a Case NamePlease enter a valid Reserve
        /// Category".
        /// </summary>
        public string Error
        {
            get
            {
                if (CaseId <= 0)
                    return string.Empty;
                return this["CaseName"] + this["RsvCatSortNumber"] + this["RsvClassSortNumber"] + this["CasePhaseLabel"];
            }
        }

        /// <summary>
        /// A null, empty or unlisted column name returns an empty string, which binding treats as
        /// no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                if (string.IsNullOrEmpty(columnName)) return result;

                switch (columnName)
                {
                    case "CaseName":
                        {
                            if (string.IsNullOrEmpty(CaseName))
                                result = "Please enter a Case Name";
                            break;
                        }
                    case "RsvCatSortNumber":
                        {
                            if (RsvCatSortNumber <= 0)
                                result = "Please enter a valid Reserve Category";
                            break;
                        }
                    case "RsvClassSortNumber":
                        {
                            if (RsvClassSortNumber <= 0)
                                result = "Please enter a valid Reserve Category";
                            break;
                        }
                    case "CasePhaseLabel":
                        {
                            // The phase check passes only when MajorPhase equals CasePhaseId.
                            if (MajorPhase != CasePhaseId)
                                result = "Current Phase Configuration does not match selected Major Phase";
                            break;
                        }
                }
                return result;
            }
        }

        public bool IsValid => string.IsNullOrEmpty(Error);

        #endregion

        #region PhaseConfig

        /// <summary>
        /// Clears the cached configuration list and then re-selects the entry with the previously
        /// selected id. If no entry matches, or there was no previous selection, _modelPhaseConfig
        /// becomes null, since comparing an int with null is false. If the list is null or empty,
        /// the selection is left as it was.
        /// </summary>
        public void UpdateCurrentCasePhaseConfigurationList(int value)
        {
            _modelPhaseConfigurationList = null;
            RaisePropertyChanged("ModelPhaseConfigurationList");
            if (ModelPhaseConfigurationList != null && ModelPhaseConfigurationList.Any())
            {
                _modelPhaseConfig = ModelPhaseConfigurationList.FirstOrDefault(x => x.ModelPhaseConfigurationId == _modelPhaseConfig?.ModelPhaseConfigurationId);
            }

            RaisePropertyChanged("ModelPhaseConfig");
            RaisePropertyChanged("MajorPhase");
            RaisePropertyChanged("MajorPhaseLabel");
            RaisePropertyChanged("MinorPhase");
            RaisePropertyChanged("MinorPhaseLabel");
        }

        /// <summary>
        /// Applies a newly chosen phase configuration. A null old or new config does nothing. A
        /// clean case applies the change at once. A dirty case asks first: Save stores the edits
        /// and then applies, No applies without saving, and Cancel puts the old config back into
        /// ModelPhaseConfig.
        /// </summary>
        public void SetPhaseConfig(DisplayPhaseConfig oldConfig, DisplayPhaseConfig newConfig)
        {
            if (oldConfig == null || newConfig == null)
            {
                return;
            }

            if (Instance.Dirty == RecordStatus.Clean)
            {
                SaveCaseSetPhase(newConfig.ModelPhaseConfigurationId);
            }
            else
            {
                var result = RequestSavePhaseConfig(newConfig.Label, showCancel: false);
                switch (result)
                {
                    case SaveActions.Save:
                        Instance.Save();
                        SaveCaseSetPhase(newConfig.ModelPhaseConfigurationId);
                        break;
                    case SaveActions.No:
                        SaveCaseSetPhase(newConfig.ModelPhaseConfigurationId);
                        break;
                    case SaveActions.Cancel:
                        ModelPhaseConfig = oldConfig;
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the new configuration id and selects the matching list entry. LINQ First throws
        /// InvalidOperationException if no entry has that id. The flag is set before Load(CaseId)
        /// reloads the case, and the method always returns true.
        /// </summary>
        private bool SaveCaseSetPhase(int value)
        {
            CurrentCaseClass.CurrentCaseClassInstance.UpdatePhaseConfiguration(value);
            _modelPhaseConfig = ModelPhaseConfigurationList.First(x => x.ModelPhaseConfigurationId == value);
            RaisePropertyChanged("ModelPhaseConfig");
            _isFromPhaseConfigChange = true;
            Load(CaseId);

            return true;
        }

        /// <summary>
        /// A clean case returns No without showing any dialog. Yes saves and returns Save, Cancel
        /// returns Cancel, and any other dialog result keeps the default No.
        /// </summary>
        public SaveActions PromptToSaveCurrentCase(string message)
        {
            var result = SaveActions.No;
            if (Instance.Dirty != RecordStatus.Clean)
            {
                var userResult = DialogService.Instance.ShowConfirmationDialog(message, UIResources.DialogConfirmationTitle, PrivaraMessageBoxButtons.YesNoCancel, PrivaraMessageBoxModes.Question);
                switch (userResult)
                {
                    case PrivaraDialogResults.Yes:
                        Save();
                        result = SaveActions.Save;
                        break;
                    case PrivaraDialogResults.No:
                        result = SaveActions.No;
                        break;
                    case PrivaraDialogResults.Cancel:
                        result = SaveActions.Cancel;
                        break;
                }
            }

            return result;
        }

        #endregion

        #region multi/cut off
        /// <summary>
        /// These fields are static, so their values and lock objects are shared by all
        /// CurrentCaseCl instances. The readonly locks can never be swapped for another object.
        /// </summary>
        private static RecordStatus _lclDirty = RecordStatus.Clean;
        private static readonly object StopLock = new object();
        #endregion
        private static readonly object CaseLoadLock = new object();
    }
    /// <summary>
    /// View-model for one case volume multiplier row. Every property reads and writes the wrapped
    /// record. Only MultiplierValue marks the row changed; label, id and scenario setters leave
    /// Dirty alone.
    /// </summary>
    public class CaseVolumeMultiCl : PhdBaseCl<CaseVolumeMultiCl>, INotifyPropertyChanged
    {
        #region structure
        private PRIVARA.PhdSql.Tables.Base.caseVolumeMultiStruc _workStruc;
        public ICommand DeleteAdjVolumeCommand { get; set; }
        public string ProductLabel
        {
            get { return _workStruc.ProductLabel; }
            set
            {
                _workStruc.ProductLabel = value;
                RaisePropertyChanged("ProductLabel");
            }
        }
        public int CaseId
        {
            get { return _workStruc.CaseId; }
            set
            {
                _workStruc.CaseId = value;
                RaisePropertyChanged("CaseId");
            }
        }
        public double MultiplierValue
        {
            get { return _workStruc.MultiplierValue; }
            set
            {
                _workStruc.MultiplierValue = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("MultiplierValue");
            }
        }
        public int ProductId
        {
            get { return _workStruc.ProductId; }
            set
            {
                _workStruc.ProductId = value;
                RaisePropertyChanged("ProductId");
            }
        }
        public int ScenarioId
        {
            get { return _workStruc.ScenarioId; }
            set
            {
                _workStruc.ScenarioId = value;
                RaisePropertyChanged("ScenarioId");
            }
        }
        /// <summary>
        /// An Insert status sticks: the setter ignores every new value, so edits to a new row keep
        /// it marked Insert instead of Change. Otherwise the value passes through base.Dirty and is
        /// read back into the record.
        /// </summary>
        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set
            {
                if (_workStruc.Status == RecordStatus.Insert)
                    return;

                base.Dirty = value;
                _workStruc.Status = base.Dirty;
                RaisePropertyChanged("Dirty");
            }
        }
        #endregion //structure

        #region Commands
        /// <summary>
        /// Deletion is handed to the current case view-model, which owns the lists this row lives
        /// in.
        /// </summary>
        public void Execute()
        {
            CurrentCaseCl.Instance.DeleteAdjVolume(this);
        }
        #endregion //commands

        /// <summary>
        /// A new row starts Clean, in the user's current scenario, with a multiplier of 1, and the
        /// delete command is wired up before CaseId is taken from the current case.
        /// </summary>
        public CaseVolumeMultiCl()
        {
            _workStruc = new PRIVARA.PhdSql.Tables.Base.caseVolumeMultiStruc { Status = RecordStatus.Clean, ScenarioId = CurrentUser.ScenarioId, MultiplierValue = 1 };
            DeleteAdjVolumeCommand = new DelegateCommand(Execute);
            CaseId = CurrentUser.CurrentCaseId;
        }
        #region Cast Operators

        /// <summary>
        /// A null record throws InvalidOperationException. Otherwise the constructor still runs,
        /// which creates the delete command, and then the given record replaces the default one.
        /// </summary>
        public static explicit operator CaseVolumeMultiCl(PRIVARA.PhdSql.Tables.Base.caseVolumeMultiStruc x)
        {
            if (x == null)
                throw new InvalidOperationException();

            return new CaseVolumeMultiCl() { _workStruc = x };
        }

        /// <summary>
        /// Returns the wrapped record; a null argument throws NullReferenceException when
        /// _workStruc is read.
        /// </summary>
        public static explicit operator PRIVARA.PhdSql.Tables.Base.caseVolumeMultiStruc(CaseVolumeMultiCl x)
        {
            return x._workStruc;
        }
        #endregion
        public virtual event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local before the null check. Exceptions thrown by subscribers
        /// are logged and swallowed, so a failing binding cannot break a property setter.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                try
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
                catch (Exception eX)
                {
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "CaseVolumeMultiCl.RaisePropertyChanged",
                        new StackFrame(0, true).GetFileLineNumber(), eX.Message);
                }
            }
        }

        #region Events
        /// <summary>
        /// An empty property name tells INotifyPropertyChanged listeners that all properties
        /// changed, so every binding refreshes.
        /// </summary>
        public virtual void BaseChanged()
        {
            RaisePropertyChanged(string.Empty);
        }
        #endregion
    }

    /// <summary>
    /// View-model for one case cut-off row, built the same way as CaseVolumeMultiCl. The cut-off
    /// value, enabled flag and both unit labels mark the row changed, while ProductLabel and the
    /// ids do not.
    /// </summary>
    public class CaseCutOffCl : PhdBaseCl<CaseCutOffCl>, INotifyPropertyChanged
    {
        #region structure
        private PRIVARA.PhdSql.Tables.CaseCutOffsStruc _workStruc;
        public ICommand DeleteCutOffCommand { get; set; }
        public string ProductLabel
        {
            // The getter trims the stored label, so bindings never see leading or trailing
            // whitespace.
            get { return _workStruc.ProductLabel.Trim(); }
            set
            {
                _workStruc.ProductLabel = value;
                RaisePropertyChanged("ProductLabel");
            }
        }
        public int CaseId
        {
            get { return _workStruc.CaseId; }
            set
            {
                _workStruc.CaseId = value;
                RaisePropertyChanged("CaseId");
            }
        }
        public double CutoffValue
        {
            get { return _workStruc.CutoffValue; }
            set
            {
                _workStruc.CutoffValue = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("CutoffValue");
            }
        }
        public int ProductId
        {
            get { return _workStruc.ProductId; }
            set
            {
                _workStruc.ProductId = value;
                RaisePropertyChanged("ProductId");
            }
        }
        public int ScenarioId
        {
            get { return _workStruc.ScenarioId; }
            set
            {
                _workStruc.ScenarioId = value;
                RaisePropertyChanged("ScenarioId");
            }
        }
        public bool CutOffEnabled
        {
            get { return _workStruc.CutOffEnabled; }
            set
            {
                _workStruc.CutOffEnabled = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("CutOffEnabled");
            }
        }
        /// <summary>
        /// As in CaseVolumeMultiCl, a row marked Insert keeps that status whatever is assigned.
        /// </summary>
        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set
            {
                if (_workStruc.Status == RecordStatus.Insert)
                    return;

                base.Dirty = value;
                _workStruc.Status = base.Dirty;
                RaisePropertyChanged("Dirty");
            }
        }
        public string NunitLabel
        {
            // NunitLabel is trimmed on read; DunitLabel is returned as stored.
            get { return _workStruc.NunitLabel.Trim(); }
            set
            {
                _workStruc.NunitLabel = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("NunitLabel");
            }
        }
        public string DunitLabel
        {
            get { return _workStruc.DunitLabel; }
            set
            {
                _workStruc.DunitLabel = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("DunitLabel");
            }
        }
        #endregion //structure

        #region Commands
        /// <summary>
        /// Deletion is handed to CurrentCaseCl.Instance.DeleteCutOff with this row.
        /// </summary>
        public void Execute()
        {
            CurrentCaseCl.Instance.DeleteCutOff(this);
        }
        #endregion //commands

        /// <summary>
        /// A new cut-off starts Clean in the user's current scenario. CaseId is set last, from the
        /// current case.
        /// </summary>
        public CaseCutOffCl()
        {
            _workStruc = new PRIVARA.PhdSql.Tables.CaseCutOffsStruc { Status = RecordStatus.Clean, ScenarioId = CurrentUser.ScenarioId};
            DeleteCutOffCommand = new DelegateCommand(Execute);
            CaseId = CurrentUser.CurrentCaseId;
        }
        #region Cast Operators

        /// <summary>
        /// A null record throws InvalidOperationException. Otherwise the constructor's default
        /// record is replaced, while its delete command is kept.
        /// </summary>
        public static explicit operator CaseCutOffCl(PRIVARA.PhdSql.Tables.CaseCutOffsStruc x)
        {
            if (x == null)
                throw new InvalidOperationException();

            return new CaseCutOffCl() { _workStruc = x };
        }

        public static explicit operator PRIVARA.PhdSql.Tables.CaseCutOffsStruc(CaseCutOffCl x)
        {
            return x._workStruc;
        }
        #endregion
        public virtual event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local before the null check, and subscriber exceptions are
        /// logged and swallowed.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                try
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
                catch (Exception eX)
                {
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "CaseVolumeMultiCl.RaisePropertyChanged",
                        new StackFrame(0, true).GetFileLineNumber(), eX.Message);
                }
            }
        }

        #region Events
        /// <summary>
        /// An empty property name tells listeners that every property changed.
        /// </summary>
        public virtual void BaseChanged()
        {
            RaisePropertyChanged(string.Empty);
        }
        #endregion
    }
}
