/*
 * Gives each hot key action a fixed string id, held as a public constant of
 * CustomizeKeysViewModel, so that every place naming an action can use the constant rather than
 * retyping the text.
 */
namespace PRIVARA.ViewModels.Preferences
{
    /// <summary>
    /// Ids of the hot key actions (the ids the default hot keys are added under), for the
    /// handlers that run them.
    /// </summary>
    public partial class CustomizeKeysViewModel
    {
        /// <summary>
        /// Each value equals its constant's own name; for example, AddBookmarkAction holds
        /// "AddBookmarkAction". Because these are const, the strings are compiled into every
        /// assembly that uses them, so a changed value reaches another assembly only when that
        /// assembly is rebuilt.
        /// </summary>
        public const string ActivateForecastRibbonAction = "ActivateForecastRibbonAction";
        public const string AddBookmarkAction = "AddBookmarkAction";
        public const string CancelCaseAction = "CancelCaseAction";
        public const string ImportCasesAction = "ImportCasesAction";
        public const string ManageBookmarksAction = "ManageBookmarksAction";
        public const string NewStandardCaseAction = "NewStandardCaseAction";
        public const string NextBookmarkAction = "NextBookmarkAction";
        public const string NextCaseAction = "NextCaseAction";
        public const string NextSaveCaseAction = "NextSaveCaseAction";
        public const string OpenOptionsDialogAction = "OpenOptionsDialogAction";
        public const string OpenPhaseConfigurationDropDownAction = "OpenPhaseConfigurationDropDownAction";
        public const string OpenProductConfigurationsAction = "OpenProductConfigurationsAction";
        public const string OpenScenariosMenuAction = "OpenScenariosMenuAction";
        public const string PreviousBookmarkAction = "PreviousBookmarkAction";
        /// <summary>
        /// The constants are listed alphabetically. Their order has no effect on their values, so a
        /// new action can go anywhere in the list.
        /// </summary>
        public const string PreviousCaseAction = "PreviousCaseAction";
        public const string PreviousSaveCaseAction = "PreviousSaveCaseAction";
        public const string RefreshCaseAction = "RefreshCaseAction";
        public const string RefreshViewAction = "RefreshViewAction";
        public const string RemoveBookmarkAction = "RemoveBookmarkAction";
        public const string SaveCaseAction = "SaveCaseAction";
        public const string SaveViewAction = "SaveViewAction";
        public const string SaveViewAsAction = "SaveViewAsAction";
        public const string SearchCaseAction = "SearchCaseAction";
        public const string SelectActiveCaseAction = "SelectActiveCaseAction";
        public const string ToggleCasesListPinAction = "ToggleCasesListPinAction";
        public const string ToggleFormsListPinAction = "ToggleFormsListPinAction";
        public const string ToggleGraphTitlesAction = "ToggleGraphTitlesAction";
        public const string ToggleMaximizeFormAction = "ToggleMaximizeFormAction";
    }
}
