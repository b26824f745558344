/*
 * A process-wide object that opens the depreciation dialog through ShowDepreciationCommand and
 * remembers, between openings, whether each of four child view models asks before deleting. Each
 * time, a new DepreciationViewModel is built and LoadState copies the stored flags into whichever
 * child view models its Content holds. The OnDialogClosed callback then copies them back with
 * SaveState, so a choice made in one dialog carries over to the next. All four flags start true.
 */
using System.Linq;
using System.Windows.Input;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Depreciation;
using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.ViewModels.ViewModels.Depreciation
{
    /// <summary>
    /// The depreciation manager singleton.
    /// Used when the control is shown in a modal dialog.
    /// </summary>
    public class DepreciationManager
    {
        #region Singleton

        private static DepreciationManager _instance;

        public static DepreciationManager Instance
        {
            // Created on the first read of Instance; because it lives on, the flags below outlast
            // each dialog.
            get { return _instance ?? (_instance = new DepreciationManager()); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Protected so other code goes through Instance; each flag starts true, so the first
        /// dialog asks before deleting.
        /// </summary>
        protected DepreciationManager()
        {
            _showReportCategoriesDeleteConfirm = true;
            _showInvestmentCategoriesDeleteConfirm = true;
            _showDepreciationModelsDeleteConfirm = true;
            _showPurposesDeleteConfirm = true;
            ShowDepreciationCommand = new Core.DelegateCommand(ShowDepreciationExecute);
        }

        #endregion

        #region Commands

        public ICommand ShowDepreciationCommand { get; private set; }

        #endregion

        #region Methods


        private void ShowDepreciationExecute()
        {
            DepreciationViewModel vMdl = new DepreciationViewModel();
            // Runs before Show so the child view models have the stored flags when the dialog
            // appears; the close callback is likewise set before Show.
            LoadState(vMdl);
            vMdl.OnDialogClosed = (o) =>
            {
                SaveState(vMdl);
            };
            DialogService.Instance.Show(vMdl);
        }
        #endregion

        #region Private Variables

        /// <summary>
        /// One flag per child view model type, held only in memory in these fields.
        /// </summary>
        private bool _showReportCategoriesDeleteConfirm;
        private bool _showInvestmentCategoriesDeleteConfirm;
        private bool _showDepreciationModelsDeleteConfirm;
        private bool _showPurposesDeleteConfirm;

        #endregion

        #region Private Methods

        /// <summary>
        /// For each type only the first match in Content is set; a type absent from Content is
        /// skipped, and a null viewModel does nothing.
        /// </summary>
        private void LoadState(DepreciationViewModel viewModel)
        {
            if (viewModel != null)
            {
                // Report categories control
                ReportCategoriesViewModel reportCategoriesViewModel =
                    viewModel.Content.OfType<ReportCategoriesViewModel>().FirstOrDefault();
                if (reportCategoriesViewModel != null)
                    reportCategoriesViewModel.ShowDeleteConfirmation = _showReportCategoriesDeleteConfirm;

                // Investment categories control
                InvestmentCategoriesViewModel investmentCategoriesViewModel =
                    viewModel.Content.OfType<InvestmentCategoriesViewModel>().FirstOrDefault();
                if (investmentCategoriesViewModel != null)
                    investmentCategoriesViewModel.ShowDeleteConfirmation = _showInvestmentCategoriesDeleteConfirm;

                // Depreciation models control
                DepreciationModelsViewModel depreciationModelsViewModel =
                    viewModel.Content.OfType<DepreciationModelsViewModel>().FirstOrDefault();
                if (depreciationModelsViewModel != null)
                    depreciationModelsViewModel.ShowDeleteConfirmation = _showDepreciationModelsDeleteConfirm;

                // Purposes control
                PurposesViewModel purposeViewModel =
                    viewModel.Content.OfType<PurposesViewModel>().FirstOrDefault();
                if (purposeViewModel != null)
                    purposeViewModel.ShowDeleteConfirmation = _showPurposesDeleteConfirm;

            }
        }

        /// <summary>
        /// Mirror of LoadState: a type absent from Content keeps its stored flag.
        /// </summary>
        private void SaveState(DepreciationViewModel viewModel)
        {
            if (viewModel != null)
            {
                // Report categories control
                ReportCategoriesViewModel reportCategoriesViewModel =
                    viewModel.Content.OfType<ReportCategoriesViewModel>().FirstOrDefault();
                if (reportCategoriesViewModel != null)
                    _showReportCategoriesDeleteConfirm = reportCategoriesViewModel.ShowDeleteConfirmation;

                // Investment categories control
                InvestmentCategoriesViewModel investmentCategoriesViewModel =
                    viewModel.Content.OfType<InvestmentCategoriesViewModel>().FirstOrDefault();
                if (investmentCategoriesViewModel != null)
                    _showInvestmentCategoriesDeleteConfirm = investmentCategoriesViewModel.ShowDeleteConfirmation;

                // Depreciation models control
                DepreciationModelsViewModel depreciationModelsViewModel =
                    viewModel.Content.OfType<DepreciationModelsViewModel>().FirstOrDefault();
                if (depreciationModelsViewModel != null)
                    _showDepreciationModelsDeleteConfirm = depreciationModelsViewModel.ShowDeleteConfirmation;

                // Purposes control
                PurposesViewModel purposeViewModel =
                    viewModel.Content.OfType<PurposesViewModel>().FirstOrDefault();
                if (purposeViewModel != null)
                    _showPurposesDeleteConfirm = purposeViewModel.ShowDeleteConfirmation;

            }
        }

        #endregion
    }
}
