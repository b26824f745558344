/*
 * Sets up the merge wizard step where the user picks one source scenario to merge. Init loads the
 * source scenario list from Wizard.mergeVM into its default collection view, which FilterText can
 * narrow by label. SelectScenario keeps the selection to a single scenario. When the user comes
 * back to this step (IsPriorStep), Init restores the earlier choice by CorpScenarioId if that
 * scenario is still offered. ProcessBeforeGoingToNextStep copies the selection to Wizard.mergeVM
 * only when it is not empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.MergeWizard
{
    /// <summary>
    /// One step in the merge wizard.
    /// </summary>
    public class SelectMergeScenarioStepViewModel : MergeWizardStepViewModelBase
    {
        private const bool OnlyAllowSingleScenarioSelection = true;

        private string _filterText;

        public SelectMergeScenarioStepViewModel()
        {
            SelectedScenarioList = new ObservableCollection<MergeSourceFullScenarioStruc>();
            InitializeCommands();
        }

        protected internal override void Init()
        {
            // -1 means no earlier choice. For example, if scenario 12 was picked before and the
            // reloaded list still contains id 12, it is selected again; if not, the step starts
            // empty.
            int previousSelectedScenarioId = -1;

            if (IsPriorStep)
            {
                if (SelectedScenarioList.Any())
                {
                    previousSelectedScenarioId = SelectedScenarioList.First().CorpScenarioId;
                }
            }

            // The selection is always cleared, so a scenario that has left the source list cannot
            // stay selected.
            SelectedScenarioList.Clear();

            AvailableScenarioList = Wizard.mergeVM.MergeSourceFullSourceScenarioList;
            // GetDefaultView returns the shared default view for this list. Any filter set on it
            // affects every binding that uses the same list without its own view.
            AvailableScenarioCV = (ListCollectionView)CollectionViewSource.GetDefaultView(AvailableScenarioList);

            OnPropertyChanged("AvailableScenarioCV");
            UpdateEmptyScenarioLabel();

            if (previousSelectedScenarioId >= 0)
            {
                if (AvailableScenarioList != null)
                {
                    if (AvailableScenarioList.Any(s => s.CorpScenarioId == previousSelectedScenarioId))
                    {
                        // Restoring goes through SelectScenario, so it also sets IsStepDone and
                        // marks the step dirty.
                        SelectScenario(AvailableScenarioList.First(s => s.CorpScenarioId == previousSelectedScenarioId));
                    }
                }
            }
        }

        public void SelectScenario(MergeSourceFullScenarioStruc availableScenario)
        {
            // A scenario already selected with the same id and label is a no-op; any other
            // scenario replaces the current one.
            if (SelectedScenarioList.Any(j => j.CorpScenarioId == availableScenario.CorpScenarioId && j.Label == availableScenario.Label))
            {
                return;
            }

            SelectedScenarioList.Clear();
            SelectedScenarioList.Add(availableScenario);

            IsStepDone = SelectedScenarioList.Any();
            UpdateEmptyScenarioLabel();
            IsDirty = true;
        }

        #region Drop Commands
        private void InitializeCommands()
        {
            // The drop command has no can-execute check; DropScenarioCommandExecute checks for
            // nulls itself.
            DropScenarioCommand = new DelegateCommand<DropCommandParameterNew>(DropScenarioCommandExecute);
            DeleteDroppedSelectionCommand = new DelegateCommand<object>(DeleteDroppedSelectionExecute);
        }

        public ICommand DropScenarioCommand { get; private set; }

        private void DropScenarioCommandExecute(DropCommandParameterNew parameter)
        {
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
            {
                return;
            }

            if (parameter.Data is MergeSourceFullScenarioStruc)
            {
                SelectScenario((MergeSourceFullScenarioStruc)parameter.Data);
            }
            else if (parameter.Data is IEnumerable<object>)
            {
                // Each matching element is selected in turn, so the last one wins. For example,
                // dropping [S1, S2, S3] leaves only S3 selected. Elements of other types are
                // skipped.
                foreach (var item in (IEnumerable<object>)parameter.Data)
                {
                    if (item is MergeSourceFullScenarioStruc)
                    {
                        SelectScenario((MergeSourceFullScenarioStruc)item);
                    }
                }
            }
        }

        public ICommand DeleteDroppedSelectionCommand { get; private set; }

        void DeleteDroppedSelectionExecute(object itemToRemove)
        {
            try
            {
                // A wrong item type throws and is logged. IsStepDone is not changed here, but
                // ProcessBeforeGoingToNextStep recomputes it from the list.
                SelectedScenarioList.Remove((MergeSourceFullScenarioStruc)itemToRemove);
                OnPropertyChanged("SelectedScenarioList");
                OnPropertyChanged("EmptyScenarioLabel");
            }
            catch (Exception exc)
            {
                Constants.LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0,
                  "SelectMergeSenarioStepViewModel.DeleteDroppedSelectionExecute",
                  new StackFrame(0, true).GetFileLineNumber(),
                  exc.ExceptionInfo(true));
            }
        }
        #endregion // end of drop commands

        public override string StepName
        {
            get { return UIResources.MergeWizardSelectScenarioStepName; }
        }

        public override string HeadingText
        {
            get { return UIResources.MergeWizardSelectScenarioStepViewHeadingText; }
        }

        public ListCollectionView AvailableScenarioCV { get; set; }

        /// <summary>
        /// Needs AvailableScenarioCV to exist, so FilterText should only change after Init. The
        /// match is a case-insensitive substring test, so "base" matches "Base Case". A null or
        /// empty filter shows every scenario.
        /// </summary>
        private void ApplyRemoveFilter()
        {
            if (string.IsNullOrEmpty(FilterText))
            {
                AvailableScenarioCV.Filter = null;
            }
            else
            {
                AvailableScenarioCV.Filter = delegate (object x) { return ((MergeSourceFullScenarioStruc)x).Label.ToUpper().Contains(FilterText.ToUpper()); };
            }

            // Refresh applies the new predicate to the view immediately.
            AvailableScenarioCV.Refresh();
        }

        private List<MergeSourceFullScenarioStruc> AvailableScenarioList { get; set; }

        public void UpdateEmptyScenarioLabel()
        {
            OnPropertyChanged("EmptyScenarioLabel");
        }

        public ObservableCollection<MergeSourceFullScenarioStruc> SelectedScenarioList { get; }

        public string EmptyScenarioLabel
        {
            get
            {
                if (SelectedScenarioList == null || SelectedScenarioList.Count == 0)
                {
                    return UIResources.MergeWizardSelectScenarioStepEmptyScenarioLabelText;
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        public bool EmptyScenario
        {
            get { return (SelectedScenarioList == null || SelectedScenarioList.Count == 0); }
        }

        public string FilterText
        {
            get { return _filterText; }
            set
            {
                // Setting the same text again skips the filter work and the change event.
                if (_filterText == value)
                {
                    return;
                }
                _filterText = value;
                ApplyRemoveFilter();
                OnPropertyChanged("FilterText");
            }
        }

        protected internal override void ProcessBeforeGoingToNextStep()
        {
            // The result depends only on the selection being non-empty. The list is copied with
            // ToList, so later changes to SelectedScenarioList do not reach mergeVM.
            IsStepDone = CanToNextStep();
            if (!IsStepDone)
            {
                return;
            }
            Wizard.mergeVM.MergeDroppedSourceScenarioList = SelectedScenarioList.ToList();
        }

        protected internal override bool CanToNextStep()
        {
            // lets just check that there is a selected scenario available hmm, cant go wrong..
            if (SelectedScenarioList != null && SelectedScenarioList.Any())
            {
                return true;
            }
            return false;
        }

        public override void Dispose()
        {
            AvailableScenarioList = null;
            AvailableScenarioCV = null;
            Wizard?.CloseWizard();
            Wizard = null;
            LclEvent?.Dispose();
            base.Dispose();
        }
    }
}
