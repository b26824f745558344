/*
 * Each time the step starts, it clears its log and message collections and opens a confirmation
 * dialog. The dialog shows the source and default database labels with "Phd_" removed. Confirming
 * starts the merge through the wizard's merge view model and passes this step along, while
 * cancelling cancels the current wizard step. Merge messages collect, without duplicates, in
 * MergeProcessMessages, and log entries collect in MergeLogResults; any log entry enables export
 * to the results list. The step hides Back and Cancel, labels Next as Close, and closes the wizard
 * when disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;
using System.Windows;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.MergeWizard
{
    public class ShowMergeLogStepViewModel : MergeWizardStepViewModelBase
    {
        #region Fields
        public ImportCenterViewModel _viewModel;
        private string _mergeProcessSuccessMessage;
        private string _mergeProcessMessagesString;
        #endregion

        #region **---Constructor---**
        public ShowMergeLogStepViewModel()
        {
            MergeLogResults = new List<ResultsListViewModel.ResultItem>();
            MergeProcessMessages = new ObservableCollection<string>();
            InitializeCommands();
        }



        #endregion

        #region **---Private Helpers---**
        private void InitializeCommands()
        {
            // Command for Export Merge Log
            ExportMergeLogCommand = new DelegateCommand(ExportMergeLogExecute, CanExportMergeLogExecute);
        }
        #endregion

        #region **---Utilities---**

        private bool CanExportMergeLogExecute()
        {
            // Export is possible only once at least one log entry exists; IsExportButtonVisible
            // reuses this same test.
            return MergeLogResults.Any();
        }

        private void ExportMergeLogExecute()
        {
            // Repeats the guard so that a direct call with an empty log does nothing.
            if (!CanExportMergeLogExecute()) return;

            ResultsListViewModel.Instance.ShowResults("Merge", MergeLogResults, true);
        }
        #endregion

        #region **---Override Methods---**
        protected internal override void Init()
        {
            // Every entry into the step starts with an empty log and message list before the
            // confirmation dialog appears.
            MergeLogResults.Clear();
            MergeProcessMessages.Clear();

            BroadcastChangeMessage();
        }

        protected internal override void ProcessBeforeGoingToNextStep()
        {
            this.IsStepDone = true;
        }
        #endregion

        #region Broadcast
        private void BroadcastChangeMessage()
        {
            // Both labels have every "Phd_" substring removed, so "Phd_Sales" becomes "Sales".
            MergeBroadcastChangesDialogViewModel vm = new MergeBroadcastChangesDialogViewModel()
            {
                Server = Wizard.SourceDatabaseLabel.Replace("Phd_", ""),
                Database = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr().DataBaseLabel.Replace("Phd_", ""),
                OnDialogClosed = (result) =>
                {
                    // Only Yes and Cancel are handled; any other result leaves the step unchanged.
                    switch (result)
                    {
                        case PrivaraDialogResults.Yes:
                            DoMerge();
                            break;
                        case PrivaraDialogResults.Cancel:
                            this.IsStepDone = false;
                            // CanBackStep is true only around the CancelCurrentStep call and is
                            // set back to false right after it.
                            this.CanBackStep = true;
                            Wizard.CancelCurrentStep();
                            this.CanBackStep = false;
                            break;
                    }
                }
            };
            DialogService.Instance.Show(vm);
        }

        private void DoMerge()
        {
            // The loader text uses the trimmed label of the first dropped source scenario.
            Wizard.ShowLoader("Merging " + Wizard.mergeVM.MergeDroppedSourceScenarioList[0].Label.Trim());
            // Passes this step to the merge view model; IsStepDone is set as soon as this call
            // returns.
            Wizard.mergeVM.StartMergeAsync(this);
            this.IsStepDone = true;
        }
        #endregion
        /// <summary>
        /// Starts or stops the loading overlay over the application's main window; the message is
        /// used only when starting.
        /// </summary>
        public void ShowLoader(bool show, string message = null)
        {
            var current = Application.Current.MainWindow;
            if (show)
            {
                LoadingViewModel.Instance.StartLoading(current, message);
            }
            else
            {
                LoadingViewModel.Instance.StopLoading(current);
            }
        }

        public void AddMergeProccessMessage(string message)
        {
            // Duplicate messages are ignored, so MergeProcessMessagesString always holds the most
            // recent newly added message.
            if (MergeProcessMessages.Contains(message)) return;
            MergeProcessMessages.Add(message);
            MergeProcessMessagesString = message;
        }

        public void AddMergeProcessLogAction(string message, string caseName = null, int caseId = 0)
        {
            // Null or empty messages are dropped without adding a log entry.
            if (string.IsNullOrEmpty(message)) return;
            MergeLogResults.Add(new ResultsListViewModel.ResultItem(message, caseName, caseId));
            // MergeLogResults is a plain List that raises no change events, so the export button's
            // visibility is announced by hand after each add.
            OnPropertyChanged("IsExportButtonVisible");
        }
        #region Properties
        public string MergeProcessSuccessMessage
        {
            get
            {
                // Falls back to "Results" while no message is set or it was set to empty.
                if (string.IsNullOrEmpty(_mergeProcessSuccessMessage))
                    return "Results";
                return _mergeProcessSuccessMessage;
            }
            set
            {
                _mergeProcessSuccessMessage = value;
                OnPropertyChanged(nameof(MergeProcessSuccessMessage));
            }
        }

        public string MergeProcessMessagesString
        {
            get
            {
                return _mergeProcessMessagesString;
            }
            set
            {
                _mergeProcessMessagesString = value;
                OnPropertyChanged(nameof(MergeProcessMessagesString));
            }
        }

        public List<ResultsListViewModel.ResultItem> MergeLogResults { get; }

        public ObservableCollection<string> MergeProcessMessages { get; }

        public override bool IsExportButtonVisible => CanExportMergeLogExecute();

        public override string NextButtonText => UIResources.Close;

        public override bool IsBackButtonVisible => false;

        public override bool IsCancelButtonVisible => false;

        public override string StepName => UIResources.MergeWizardShowMergeLogStepName;

        #endregion

        public override void Dispose()
        {
            // Disposing the step also closes the wizard and disposes LclEvent if present, before
            // the base cleanup runs.
            this.Wizard?.CloseWizard();
            this.LclEvent?.Dispose();
            base.Dispose();
        }
    }
}
