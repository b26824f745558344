/*
 * Lets the user pick several scenarios and a grouping option for a combined report, then announces
 * the request through the event manager and closes itself. Scenarios loads the selectable list on
 * first read. The three Is* properties act as a radio group over the single _scenGroupOption
 * field. RunCanExecute allows a run only when more than one scenario is selected, and as a side
 * effect runs the qualifier comparison, which may force Separate grouping and show a warning.
 * RunExecute packs the selection into a MultiScenarioReportEventArgs and fires
 * "MultiScenarioReport.Requested".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.DatabaseManager;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.ViewModels.Reports;


namespace PRIVARA.ViewModels.Reports
{
    public class MultiScenarioReportDialogViewModel : DialogViewModel
    {
        private SelectScenarioViewModel _scenarios;
        private ICommand _closeCommand;
        /// <summary>
        /// Single backing value for the three grouping properties, so at most one of them reads
        /// true at a time.
        /// </summary>
        private ScenarioGroupOption _scenGroupOption;
        public bool DisableOptions = false;

        public SortableObservableCollection<SelectScenarioCl> Scenarios
        {
            get
            {
                // The first read creates and loads the scenario list. ScenariosFilterText's setter
                // and ClearScenariosFilterVisible use _scenarios without this check, so this
                // getter has to have run before them.
                if (_scenarios == null)
                {
                    _scenarios = new SelectScenarioViewModel();

                    _scenarios.Load();
                }
                return _scenarios.WorkList;
            }
        }

        public bool IsSeparate
        {
            get { return _scenGroupOption == ScenarioGroupOption.Separate; }
            set
            {
                // Setting false leaves the option untouched, so an option changes only when
                // another one is selected. All three names are raised so every bound control
                // refreshes.
                if (value) _scenGroupOption = ScenarioGroupOption.Separate;
                RaisePropertyChanged("IsSeparate");
                RaisePropertyChanged("IsSummed");
                RaisePropertyChanged("IsSummedSeparate");
            }
        }

        public bool IsSummed
        {
            get { return _scenGroupOption == ScenarioGroupOption.Summed; }
            set
            {
                if (value) _scenGroupOption = ScenarioGroupOption.Summed;
                RaisePropertyChanged("IsSeparate");
                RaisePropertyChanged("IsSummed");
                RaisePropertyChanged("IsSummedSeparate");
            }
        }

        public bool IsSummedSeparate
        {
            get { return _scenGroupOption == ScenarioGroupOption.SummedSeparate; }
            set
            {
                if (value) _scenGroupOption = ScenarioGroupOption.SummedSeparate;
                RaisePropertyChanged("IsSeparate");
                RaisePropertyChanged("IsSummed");
                RaisePropertyChanged("IsSummedSeparate");
            }
        }

        public string ScenariosFilterText
        {
            get => _scenarios?.ScenariosFilterText;
            set
            {
                if (_scenarios.ScenariosFilterText == value) return;
                _scenarios.ScenariosFilterText = value;
                OnPropertyChanged(nameof(ScenariosFilterText));
                OnPropertyChanged(nameof(ClearScenariosFilterVisible));
            }
        }
        private Visibility _prmsWarningVisibility = Visibility.Collapsed;

        public bool ClearScenariosFilterVisible => !string.IsNullOrEmpty(_scenarios.ScenariosFilterText);

        public MultiScenarioReportDialogViewModel(bool disableOptions = false)
        {
            DialogTitle = PRIVARA.Resources.Properties.UIResources.MultiScenarioReportDialogTitle;
            CanResize = true;
            // The dialog opens at 1000 × 516 and can be resized down to no smaller than 774 × 400.
            DefaultHeight = 516;
            DefaultWidth = 1000;
            MinimumWidth = 774;
            MinimumHeight = 400;
            DisableOptions = disableOptions;
        }

        private ICommand _runCommand;

        public ICommand RunCommand
        {
            get
            {
                if (_runCommand == null)
                {
                    _runCommand = new DelegateCommand(RunExecute, RunCanExecute);
                }
                return _runCommand;
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new DelegateCommand(CloseExecute);
                }
                return _closeCommand;
            }
        }

        public ObservableCollection<DatabaseViewModel> Databases { get; private set; }
        public ObservableCollection<BackupViewModel> Backups { get; private set; }
        public string DatabasesTabHeaderText
        {
            get
            {
                // The resource string is used as a format pattern, with the current user's server
                // name as its argument.
                return string.Format(Resources.Properties.UIResources.DatabaseManagerDBTabTitle, PRIVARA.Common.CurrentUserClass.Instance.ServerName);
            }
        }

        protected override void Dispose(bool native)
        {
            base.Dispose(native);
        }

        private void RunExecute()
        {
            MultiScenarioReportEventArgs args = new MultiScenarioReportEventArgs();

        // The selection is materialized once, so Scenarios and ScenarioInfo below are built from
        // the same items in the same order.
        List<SelectScenarioCl> scenariosSelected = Scenarios.Where(x => x.IsSelected == true).ToList<SelectScenarioCl>();

            args.Scenarios = scenariosSelected.Select(y => y.ScenarioRpt).ToList<ScenarioRpt>();
            args.ScenarioInfo = scenariosSelected.Select(y=>(y.ScenarioRpt.ScenarioId, y.Label)).ToList<(int ScenarioId, string Label)>();
            args.GroupOption = _scenGroupOption;
            // The request is fired before the dialog closes, so handlers run while this view model
            // is still open.
            EventMgr.Fire("MultiScenarioReport.Requested", this, new PhdEventArgs<string>("MultiScenarioReport.Requested", args));
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        private bool RunCanExecute()
        {
            // The warning is reset on every evaluation. CompatableScenarios turns it back on if
            // the current selection still has different qualifiers, so the warning follows the
            // selection as it changes.
            _prmsWarningVisibility = Visibility.Collapsed;
            RaisePropertyChanged("PrmsWarningVisibility");
            RaisePropertyChanged("CanGroup");

            // Needs at least two selected scenarios. Because && short-circuits, the qualifier
            // check and its warning only run for two or more; for example, with one selection the
            // result is false and the warning stays collapsed.
            return Scenarios.Count(x => x.IsSelected == true) >1 && CompatableScenarios();
        }

        public Visibility PrmsWarningVisibility => _prmsWarningVisibility;
        /// <summary>
        /// CanGroup is false exactly while the qualifier warning is visible.
        /// </summary>
        public bool CanGroup => _prmsWarningVisibility!=Visibility.Visible;

        private bool CompatableScenarios()
        {
            List<ScenarioRpt> qualifiedsenarios = Scenarios.Where(x => x.IsSelected == true).ToList().Select(y => y.ScenarioRpt).ToList();

            // Returns true whatever the comparison gives; a Different result instead switches
            // grouping to Separate and makes the warning visible.
            if (new compareQualifierSequence().CompareQualifiersForRpt(qualifiedsenarios) == QualifierForRptEnum.Different)
            {
                IsSeparate = true;
                _prmsWarningVisibility = Visibility.Visible;
                RaisePropertyChanged("PrmsWarningVisibility");
                RaisePropertyChanged("CanGroup");
            }
            return true;
        }

        private void CloseExecute()
        {
            DialogService.Instance.CloseDialogByViewModel(this);
        }
    }
    /// <summary>
    /// Payload of the report request. Scenarios and ScenarioInfo hold the same selected scenarios
    /// in the same order, and each ScenarioInfo entry pairs a scenario id with its list item's
    /// label.
    /// </summary>
    public class MultiScenarioReportEventArgs
    {

        public List<ScenarioRpt> Scenarios { get; set; }
        public List<(int ScenarioId, string Label)> ScenarioInfo { get; set; }
        public ScenarioGroupOption GroupOption { get; set; }

    }
}
