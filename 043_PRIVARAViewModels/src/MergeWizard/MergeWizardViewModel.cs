/*
 * Runs the merge wizard dialog: a fixed list of five steps, from login through scenario, criteria
 * and option selection to the merge log, with one step current at a time. The Back, Next, Close
 * and Cancel commands move CurrentWizardStep along WizardSteps or tear the dialog down. Each
 * change of current step calls the new step's Init and sets the dialog height limits for the login
 * view or for the other views. ShowLoader and StopLoader toggle a loading state, and while it is
 * on the dialog refuses to close. The last constructed instance is published in the static
 * Instance until CloseWizard or Dispose clears it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Core.Interfaces;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.ViewModels.MergeWizard
{
    public class MergeWizardViewModel : DialogViewModel
    {
        #region Constructor

        /// <summary>
        /// mergeVM must exist before CreateSteps, because the login step takes its iMerge from it.
        /// mergeCls reads the shared IMergeMgr.iMerge.
        /// </summary>
        public MergeWizardViewModel()
        {
            mergeVM = new MergeVM() { iMerge = mergeCls };
            // Also makes the login step current, which calls its Init and applies the 257 height
            // limits.
            CreateSteps();

            #region Window dimensions
            // A width range of 520 to 900 and a fixed height of 257 fit the login view;
            // UpdateDialogDimensions later widens only the height range.
            DefaultWidth = 608;
            MinimumWidth = 520;
            MaximumWidth = 900;

            DefaultHeight = 257;
            MinimumHeight = 257;
            MaximumHeight = 257;
            #endregion

            CanResize = true;
            DialogTitle = UIResources.MergeWizardDialogTitle;
            DialogRightTitle = string.Empty;

            // Cancel has no can-execute check, so it stays available on every step, including the
            // last, where CloseWizardCommand is disabled.
            GoToPrevStepCommand = new DelegateCommand(GoToPrevStep, CanGoToPreviousStep);
            GoToNextStepCommand = new DelegateCommand(GoToNextStep, CanGoToNextStep);
            CloseWizardCommand = new DelegateCommand(CloseWizard, CanCloseWizard);
            CancelWizardCommand = new DelegateCommand(CancelWizard);
            CanCloseDialog = DialogClosing;
            Instance = this;
        }

        #endregion
        /// <summary>
        /// The list order is the navigation order. The login and log steps leave CanBackStep false,
        /// so Back is unavailable at both ends; only the login step receives iMerge.
        /// </summary>
        private void CreateSteps()
        {
            WizardSteps = new List<MergeWizardStepViewModelBase>
            {
                new MergeLoginStepViewModel
                {
                    IsFirstStep = true,
                    Wizard = this,
                    iMerge = (mergeVM.iMerge)
                },
                new SelectMergeScenarioStepViewModel
                {
                    CanBackStep = true,
                    Wizard = this,
                },
                new SelectMergeCriteriaStepViewModel
                {
                    CanBackStep = true,
                    Wizard = this
                },
                new SelectMergeOptionsStepViewModel
                {
                    CanBackStep = true,
                    Wizard = this
                },
                new ShowMergeLogStepViewModel
                {
                    IsLastStep = true,
                    Wizard = this
                }
            };
            OnPropertyChanged("WizardSteps");
            CurrentWizardStep = WizardSteps[0];
        }
        /// <summary>
        /// Steps back one step; does nothing on the first step or on a step whose CanBackStep is
        /// false.
        /// </summary>
        internal void CancelCurrentStep()
        {
            GoToPrevStep();
        }
        #region WizardSteps

        public static MergeWizardViewModel Instance { get; internal set; }
        /// <summary>
        /// These labels read straight from the connection objects, so the matching connection must
        /// be assigned first.
        /// </summary>
        internal string SourceServerLabel
        {
            get { return MergeSourcePhdSqlConnStr.SrvLabel; }
        }

        internal string SourceDatabaseLabel
        {
            get { return MergeSourcePhdSqlConnStr.DataBaseLabel; }
        }
        internal string TargetServerLabel
        {
            get { return MergeTargetPhdSqlConnStr.SrvLabel; }
        }

        internal string TargetDatabaseLabel
        {
            get { return MergeTargetPhdSqlConnStr.DataBaseLabel; }
        }

        public List<MergeWizardStepViewModelBase> WizardSteps { get; private set; }

        private MergeWizardStepViewModelBase _currentWizardStep;

        /// <summary>
        /// The setter requires a non-null value. Trace: login to scenario sets changeState to false
        /// and widens the height to 645–900. Scenario to criteria leaves it null and changes
        /// nothing. Any step back to login, or the very first assignment, sets it to true and
        /// restores 257.
        /// </summary>
        public MergeWizardStepViewModelBase CurrentWizardStep
        {
            get { return _currentWizardStep; }
            private set
            {
                bool? changeState = null;
                if (_currentWizardStep != null)
                {
                    _currentWizardStep.IsCurrentStep = false;
                    if (WizardSteps.Any() && _currentWizardStep == WizardSteps.First() &&
                        value != WizardSteps.First())
                    {
                        changeState = false;
                    }
                }
                _currentWizardStep = value;
                _currentWizardStep.IsCurrentStep = true;
                // Init runs before CurrentWizardStep is announced, so the step can prepare before
                // the view reacts.
                _currentWizardStep.Init();
                OnPropertyChanged("CurrentWizardStep");

                if (!changeState.HasValue && WizardSteps.Any() && _currentWizardStep == WizardSteps.First())
                {
                    changeState = true;
                }

                if (changeState != null)
                {
                    UpdateDialogDimensions(changeState.Value);
                }
            }
        }

        /// <summary>
        /// Returns the step after the current one, or null when there is no current step or it is
        /// the last; for example, current index 1 returns index 2.
        /// </summary>
        public MergeWizardStepViewModelBase NextWizardStep
        {
            get
            {
                if (CurrentWizardStep != null && !CurrentWizardStep.IsLastStep)
                {
                    var index = WizardSteps.IndexOf(CurrentWizardStep);
                    return WizardSteps[++index];
                }
                return null;
            }
        }
        #endregion

        #region Steps navigation

        public MergeVM mergeVM { get; set; }

        internal IMerge mergeCls
        {
            get { return IMergeMgr.iMerge; }
        }

        /// <summary>
        /// Besides storing the value, forwards it to mergeVM and shows it in the right title as
        /// "&lt;title&gt; 'server/database'". The value must be non-null because its labels are
        /// read.
        /// </summary>
        public PhdSqlConnStrCl MergeSourcePhdSqlConnStr
        {
            get { return _mergeSourcePhdSqlConnStr; }

            set
            {
                _mergeSourcePhdSqlConnStr = value;

                mergeVM.MergeSourcePhdSqlConnStrCl = value;
                this.DialogRightTitle = string.Format("{0} '{1}/{2}'",
                    UIResources.MergeWizardDialogRightTitle,
                    this.MergeSourcePhdSqlConnStr.SrvLabel,
                    this.MergeSourcePhdSqlConnStr.DataBaseLabel);
            }
        }
        private PhdSqlConnStrCl _mergeSourcePhdSqlConnStr;

        /// <summary>
        /// Unlike the source connection, this is neither forwarded to mergeVM nor shown in the
        /// title.
        /// </summary>
        public PhdSqlConnStrCl MergeTargetPhdSqlConnStr { get; set; }

        #region LoadingData
        private bool _loadingData;

        /// <summary>
        /// While true, DialogClosing returns false and the dialog stays open.
        /// </summary>
        public bool LoadingData
        {
            get { return _loadingData; }
            private set
            {
                _loadingData = value;
                OnPropertyChanged("LoadingData");
            }
        }
        #region LoadDataMessage
        private string _loadingMessage;

        public string LoadingMessage
        {
            get { return _loadingMessage; }
            private set
            {
                _loadingMessage = value;

                OnPropertyChanged("LoadingMessage");
            }
        }
        #endregion
        #endregion
        #region Maximum Height and Width
        private double _maximumWidth;
        public double MaximumWidth
        {
            get { return _maximumWidth; }
            set
            {
                _maximumWidth = value;
                OnPropertyChanged("MaximumWidth");
            }
        }

        /// <summary>
        /// The notifying setter lets the dialog pick up the height limits that
        /// UpdateDialogDimensions changes at run time.
        /// </summary>
        private double _maximumHeight;
        public double MaximumHeight
        {
            get { return _maximumHeight; }
            set
            {
                _maximumHeight = value;
                OnPropertyChanged("MaximumHeight");
            }
        }
        #endregion
        #region GoToPrevStepCommand
        public ICommand GoToPrevStepCommand { get; }

        /// <summary>
        /// Back needs a current step that is not the first and allows going back.
        /// </summary>
        private bool CanGoToPreviousStep()
        {
            return CurrentWizardStep != null && !CurrentWizardStep.IsFirstStep && CurrentWizardStep.CanBackStep;
        }

        /// <summary>
        /// Public and guarded the same way as the command, so direct callers such as
        /// CancelCurrentStep get the same rules.
        /// </summary>
        public void GoToPrevStep()
        {
            if (!CanGoToPreviousStep())
            { return; }

            // Go to prev Wizard step.
            this.CurrentWizardStep = WizardSteps[WizardSteps.IndexOf(this.CurrentWizardStep) - 1];
            // The step returned to is no longer marked as a prior step.
            this.CurrentWizardStep.IsPriorStep = false;

            // Returning to login resets IsStepDone on all steps, so every later step must be
            // completed again.
            if (this.CurrentWizardStep == WizardSteps[0])
            {
                foreach (var step in WizardSteps)
                {
                    step.IsStepDone = false;
                }
            }
        }
        #endregion

        #region GoToNextStepCommand
        public ICommand GoToNextStepCommand { get; }

        private bool CanGoToNextStep()
        {
            return (CurrentWizardStep != null && CurrentWizardStep.CanToNextStep());
        }

        public void GoToNextStep()
        {
            // Checked again here because the method is public and can be called without the
            // command.
            if (!CanGoToNextStep())
            { return; }

            // The step's hook must set IsStepDone; if it does not, nothing else happens and the
            // same step stays current.
            CurrentWizardStep.ProcessBeforeGoingToNextStep();

            if (CurrentWizardStep.IsStepDone)
            {
                //If is LastStep step the close the Wizard loader.
                if (CurrentWizardStep.IsLastStep)
                {
                    // On the last step, Next closes the wizard instead of moving.
                    CloseWizard();
                    return;
                }

                //If not the last step then show the next step
                CurrentWizardStep.IsPriorStep = true;
                // The step being left was just marked as prior before the next one becomes
                // current.
                this.CurrentWizardStep = NextWizardStep;
            }
        }
        #endregion
        #region CloseWizardCommand
        public ICommand CloseWizardCommand { get; }
        /// <summary>
        /// Makes a repeated or nested call during closing return at once.
        /// </summary>
        private bool closing = false;
        public void CloseWizard()
        {
            if (closing)
            {
                return;
            }

            closing = true;
            if (this.WizardSteps != null)
            {
                try
                {
                    // Walks backwards so that removing the visited step never shifts an index
                    // still to be visited, and stops if the list disappears mid-loop. Any
                    // exception thrown while disposing ends the loop and is swallowed, and the
                    // dialog is still closed.
                    for (int i = this.WizardSteps.Count - 1; i >= 0; i--)
                    {
                        if (this.WizardSteps is null)
                            break;

                        var step = this.WizardSteps[i];
                        step.Dispose();
                        WizardSteps?.Remove(step);
                    }
                    this.WizardSteps = null;
                }
                catch
                {
                }
            }
            // Instance is cleared before the dialog service closes the dialog.
            Instance = null;
            PRIVARA.ViewModels.Classes.DialogService.Instance.CloseDialogByViewModel(this);
            closing = false;
        }


        /// <summary>
        /// Disabled on the last step, where Next closes the wizard instead.
        /// </summary>
        private bool CanCloseWizard()
        {
            return (CurrentWizardStep != null && !CurrentWizardStep.IsLastStep);
        }

        #endregion

        #region CancelWizardCommand
        public ICommand CancelWizardCommand { get; }
        private void CancelWizard()
        {
            CloseWizard();
        }

        #endregion
        #endregion

        #region Dialog 
        #region Window dimensions

        /// <summary>
        /// Updating the dialog window minimum and maximum dimensions based on the view that will be loaded or current.
        /// </summary>
        /// <param name="isLoginView">If current dialog view is login view.</param>
        private void UpdateDialogDimensions(bool isLoginView)
        {
            // Login view: fixed height of 257. Other views: height from 645 to 900. Width limits
            // are left untouched.
            if (isLoginView)
            {
                MinimumHeight = 257;
                MaximumHeight = 257;
            }
            else
            {
                MinimumHeight = 645;
                MaximumHeight = 900;
            }
        }
        #endregion
        #region Window close - app window

        /// <summary>
        /// Preventing the app window to close while a step within the wizard is during loading operation. 
        /// </summary>
        /// <param name="closeButtonPressed">If the close dialog button was pressed.</param>
        /// <returns>If the dialog can be closed via the main app window itself.</returns>
        private bool DialogClosing(bool closeButtonPressed)
        {
            // The argument is ignored; closing is refused only while LoadingData is true.
            return (!LoadingData);
        }

        #endregion
        #region Loading animation bar

        /// <summary>
        /// Adding the animation load data bar and disabling the entire wizard view.
        /// </summary>
        /// <param name="message"></param>
        public void ShowLoader(string message)
        {
            // The message is set before LoadingData, so it is already in place when the loader
            // appears.
            LoadingMessage = message;
            LoadingData = true;
        }

        /// <summary>
        /// Changes the text only; the loading state stays as it is.
        /// </summary>
        public void ChangeLoaderMessage(string message)
        {
            LoadingMessage = message;
        }

        /// <summary>
        /// Removing the animation load data bar and enabling the entire wizard view.
        /// </summary>
        public void StopLoader()
        {
            // Clears the message along with the loading state.
            LoadingMessage = string.Empty;
            LoadingData = false;
        }
        #endregion
        #endregion

        #region Dispose
        /// <summary>
        /// Disposes mergeVM first, then disposes the steps in reverse as CloseWizard does. Last,
        /// before the base dispose, it clears the shared IMergeMgr.iMerge that a new wizard's
        /// constructor reads.
        /// </summary>
        public override void Dispose()
        {
            Instance = null;
            mergeVM?.Dispose();
            mergeVM = null;

            if (WizardSteps != null)
            {
                try
                {
                    for (int i = this.WizardSteps.Count - 1; i >= 0; i--)
                    {
                        if (this.WizardSteps is null)
                            break;

                        var step = this.WizardSteps[i];
                        step.Dispose();
                        WizardSteps?.Remove(step);
                    }
                    this.WizardSteps = null;
                }
                catch
                {
                }
            }

            _currentWizardStep = null;
            LclEvent?.Dispose();
            IMergeMgr.iMerge = null;
            base.Dispose();
        }
        #endregion

    }
}
