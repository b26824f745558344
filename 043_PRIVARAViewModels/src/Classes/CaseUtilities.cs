/*
 * Coordinates switching the application to another case: it guards unsaved edits on the current
 * case with validation and a save confirmation, then announces the change through events. A lazily
 * created shared Instance is offered, though the constructor is also public; each instance
 * captures the global event manager when it is constructed. ChangeCurrentCase and CheckForSave
 * both read the dirty state of CurrentCaseCl.Instance, while ChangeCurrentCaseOverride skips those
 * checks. Every path that goes ahead with the change ends in FireCaseChangeEvents.
 */
using System;
using PRIVARA.EventManager;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.Classes
{
    public class CaseUtilities
    {
        private const string CaseChangingEventName = "Case Changing";
        private readonly PRIVARA.EventManager.PhdEventMgrCl _eventManager;

        private static CaseUtilities _instance;
        public static CaseUtilities Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CaseUtilities();
                }

                return _instance;
            }
        }

        public CaseUtilities()
        {
            _eventManager = PhdEventMgrCl.EventManager;
        }

        /// <summary>
        /// If conditions are as expected, saves the current case and initializes a case log event
        /// </summary>
        /// <param name="caseId">The id of the case to 'change' to</param>
        /// <returns>The result of the save confirmation dialog</returns>
        public PrivaraDialogResults ChangeCurrentCase(int caseId)
        {
            // Stays Cancel unless the confirm dialog's callback replaces it, so a clean case
            // returns Cancel even though the change events fire.
            PrivaraDialogResults dialogResult = PrivaraDialogResults.Cancel;
            if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
            {
                var caseChangeCanceled = false;
                var fireCaseChangeEvents = false;

                // An invalid dirty case shows its error and cancels, so no confirmation is
                // offered, no events fire, and the result is Cancel.
                if (!CurrentCaseCl.Instance.IsValid)
                {
                    DialogService.Instance.ShowMessage(CurrentCaseCl.Instance.Error, "Can't save the case with invalid or missing data.");
                    fireCaseChangeEvents = false;
                    caseChangeCanceled = true;
                }

                // if current case is dirty ask to save changes
                if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean && !caseChangeCanceled)
                {
                    DialogService.Instance.Show(new Dialog.ConfirmViewModel
                    {
                        Message = Resources.Properties.UIResources.CaseSaveConfirmation,
                        AutomationId = "ConfirmSaveDialog",
                        MessageBoxButtons = PrivaraMessageBoxButtons.YesNoCancel,
                        Mode = PrivaraMessageBoxModes.Question,
                        DialogTitle = Resources.Properties.UIResources.DialogConfirmationTitle,
                        OnDialogClosed = (result) =>
                        {
                            // Yes saves and then allows the change, No drops the edits and allows
                            // it, and Cancel blocks it; the chosen result is also what the caller
                            // receives.
                            dialogResult = result;
                            if (result == PrivaraDialogResults.Yes)
                            {
                                CurrentCaseCl.Instance.Save(false, false, true);
                                fireCaseChangeEvents = true;
                            }
                            else if (result == PrivaraDialogResults.No)
                            {
                                fireCaseChangeEvents = true;
                            }
                            else if (result == PrivaraDialogResults.Cancel)
                            {
                                fireCaseChangeEvents = false;
                                caseChangeCanceled = true;
                            }
                        }
                    });
                }

                // Only the dialog callback can set this flag to true, and only on Yes or No.
                if (fireCaseChangeEvents)
                {
                    FireCaseChangeEvents(caseId);
                }
            }
            else
            {
                FireCaseChangeEvents(caseId);
            }

            return dialogResult;
        }

        /// <summary>
        /// Initializes a case change without checking for unsaved changes
        /// </summary>
        /// <param name="caseId">The id of the case to 'change' to</param>
        public void ChangeCurrentCaseOverride(int caseId)
        {
            // Any unsaved edits on the current case are neither validated nor saved before the
            // events fire.
            FireCaseChangeEvents(caseId);
        }

        /// <summary>
        /// Check for any unsaved changes to the current case.
        /// </summary>
        /// <param name="resultCallback">Required callback for async result on dialog closing.</param>
        /// <param name="showCancel">Flag to show the cancel button, default is true</param>
        public void CheckForSave(Action<PrivaraDialogResults> resultCallback,
            bool showCancel = true, string overrideMessage = null)
        {
            // A null callback is rejected at once, before any dirty check.
            if (resultCallback == null) throw new ArgumentNullException(nameof(resultCallback));

            // A clean case reports No straight away, meaning there is nothing to save, and shows
            // no dialog.
            if (CurrentCaseCl.Instance.Dirty == RecordStatus.Clean)
            {
                resultCallback(PrivaraDialogResults.No);
                return;
            }
                
            if (CurrentCaseCl.Instance.Dirty == RecordStatus.Clean)
            {
                resultCallback(PrivaraDialogResults.No);
                return;
            }

            var overrideMessageIsEmpty = string.IsNullOrEmpty(overrideMessage);
            // A null or empty override falls back to the standard save confirmation text.
            var message = overrideMessageIsEmpty ? Resources.Properties.UIResources.CaseSaveConfirmation : overrideMessage;

            DialogService.Instance.Show(new Dialog.ConfirmViewModel
            {
                Message = message,
                MessageBoxButtons = showCancel ? PrivaraMessageBoxButtons.YesNoCancel : PrivaraMessageBoxButtons.YesNo,
                Mode = PrivaraMessageBoxModes.Question,
                DialogTitle = Resources.Properties.UIResources.DialogConfirmationTitle,
                OnDialogClosed = (result) => resultCallback(result)
            });
        }

        public void FireCaseChangeEvents(int caseId)
        {
            // Three events go out in order: VM_LoadCase on the global event manager, then
            // CaseListSelection_Changed and CaseListSelection_Loaded on the current case's own
            // event manager, each carrying the target case id.
            _eventManager.Fire("VM_LoadCase", this, new PhdEventArgs<string>(CaseChangingEventName, caseId));
            CurrentCaseCl.Instance.EventMgr.Fire("CaseListSelection_Changed", this, new PhdEventArgs<string>("CaseListSelection_Changed", caseId));
            CurrentCaseCl.Instance.EventMgr.Fire("CaseListSelection_Loaded", this, new PhdEventArgs<string>("CaseListSelection_Loaded", caseId));
        }
    }
}
