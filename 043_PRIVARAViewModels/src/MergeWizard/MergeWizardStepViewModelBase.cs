/*
 * Shared base for the merge wizard's steps: flag properties the wizard flips while navigating,
 * virtual labels and button settings a derived step may override, and three hooks the wizard
 * calls. MergeWizardViewModel calls Init each time a step becomes current and asks CanToNextStep
 * before enabling Next. It runs ProcessBeforeGoingToNextStep before checking IsStepDone, so a
 * derived step advances only by setting IsStepDone in that hook. StepNumber and the automation ids
 * come from the step's position in Wizard.WizardSteps.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PRIVARA.Core.Interfaces;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.MergeWizard
{
    public class MergeWizardStepViewModelBase : PhdBaseViewModel
    {
        public MergeWizardStepViewModelBase ()
        {
        }
        /// <summary>
        /// Set only on the login step when the wizard builds its steps.
        /// </summary>
        public IMerge iMerge;

        #region visibility
        /// <summary>
        /// Fixed at construction and never announced. IsFirstStep blocks going back; IsLastStep
        /// makes Next close the wizard and disables CloseWizardCommand.
        /// </summary>
        public bool IsFirstStep { get; set; }

        public bool IsLastStep { get; set; }

        /// <summary>
        /// Back is enabled only when this is true and IsFirstStep is false.
        /// </summary>
        public bool CanBackStep { get; set; }
        #endregion

        #region controller
        private bool _IsCurrentStep;

        public bool IsCurrentStep
        {
            get { return _IsCurrentStep; }
            set
            {
                _IsCurrentStep = value;
                OnPropertyChanged("IsCurrentStep");
            }
        }

        private bool _IsPriorStep;

        public bool IsPriorStep
        {
            get { return _IsPriorStep; }

            set
            {
                _IsPriorStep = value;
                OnPropertyChanged("IsPriorStep");
            }
        }

        private bool _IsNextStep;

        public bool IsNextStep
        {
            get { return _IsNextStep; }
            set
            {
                _IsNextStep = value;
                OnPropertyChanged("IsNextStep");
            }
        }

        private bool _IsStepDone;

        /// <summary>
        /// The wizard moves forward only when this is true after ProcessBeforeGoingToNextStep;
        /// going back to the first step resets it on every step.
        /// </summary>
        public bool IsStepDone
        {
            get { return _IsStepDone; }
            set
            {
                _IsStepDone = value;
                OnPropertyChanged("IsStepDone");
            }
        }
        #endregion

        #region labels
        public virtual string HeadingText
        {
            get { return string.Empty; }
        }

        public virtual string StepName
        {
            get { return string.Empty; }
        }
        #endregion

        #region ExportMergeLogCommand.
        public ICommand ExportMergeLogCommand
        {
            get { return _exportMergeLogCommand; }
            protected set
            {
                _exportMergeLogCommand = value;
                OnPropertyChanged("ExportMergeLogCommand");
            }
        }

        private ICommand _exportMergeLogCommand;

        #endregion

        #region MergeWizardViewModel

        public MergeWizardViewModel Wizard { get; set; }

        #endregion

        #region StepNumber

        /// <summary>
        /// One-based position, so the third step gives 3. It is -1 without a wizard and 0 when the
        /// wizard does not list this step.
        /// </summary>
        public virtual int StepNumber
        {
            get
            {
                if(Wizard != null)
                    return Wizard.WizardSteps.IndexOf(this) + 1;

                return -1;
            }
        }

        #endregion

        #region Automation Test ID
        /// <summary>
        /// Example: the second step gives "StepNumber2".
        /// </summary>
        public virtual string StepAutomationId
        {
            get
            {
                if (Wizard != null)
                    return "StepNumber" + (Wizard.WizardSteps.IndexOf(this) + 1).ToString();

                return "";
            }
        }

        public virtual string StepNameAutomationId
        {
            get
            {
                if (Wizard != null)
                    return StepName;

                return "";
            }
        }
        #endregion

        #region Buttons

        public virtual string NextButtonText
        {
            get
            {
                return UIResources.MergeWizardNextButtonTextNext;
            }
        }

        public virtual bool IsBackButtonVisible
        {
            get
            {
                return true;
            }
        }

        public virtual bool IsExportButtonVisible
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsCancelButtonVisible
        {
            get
            {
                return true;
            }
        }
        #endregion
        #region WarningWizardStep
        /// <summary>
        /// Collapsed by default, and the setter discards its value, so only an override can show
        /// the warning.
        /// </summary>
        public virtual Visibility WarningVisibility
        {
            get { return Visibility.Collapsed; }
            set { }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Runs every time the step becomes current, including when the user comes back to it, so
        /// an override runs again on each visit.
        /// </summary>
        protected internal virtual void Init()
        {

        }

        /// <summary>
        /// Feeds the Next command's can-execute check; returning false disables Next.
        /// </summary>
        protected internal virtual bool CanToNextStep()
        {
            return true;
        }

        /// <summary>
        /// An override must set IsStepDone for the wizard to advance; leaving it false keeps this
        /// step current.
        /// </summary>
        protected internal virtual void ProcessBeforeGoingToNextStep()
        {

        }
        #endregion

        #region Dispose
        /// <summary>
        /// Disposes the base first, then LclEvent, then drops the command reference.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            #region LclEvent
            LclEvent?.Dispose();
            LclEvent = null;
            #endregion

            _exportMergeLogCommand = null;
        }
        #endregion
    }
}
