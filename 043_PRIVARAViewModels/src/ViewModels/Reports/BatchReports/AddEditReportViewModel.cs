/*
 * Backs the dialog that names or renames a batch report group. Every assignment to
 * EditBatchReportLabel validates it for emptiness and against a caller-supplied duplicate check.
 * The resulting error text decides whether Save can run. Save sets SaveEditBatchReportName before
 * closing the dialog, while Cancel only closes it, so after the dialog that flag shows which
 * button closed it.
 */
using System;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Reports;

namespace PRIVARA.ViewModels.ViewModels.Reports.BatchReports
{
    public class AddEditReportViewModel : NotifiableDataViewModel
    {
        public AddEditReportViewModel(BatchReportGroup reportGroup, Func<string, BatchReportGroup, bool> isDuplicateCallback)
        {
            // The callback receives the trimmed label and the group being edited; a true result
            // marks the name as taken.
            NameIsDuplicate          = isDuplicateCallback;
            EditBatchReportGroup      = reportGroup;
            SaveEditBatchReportCommand   = new DelegateCommand(SaveEditBatchReport, CanSaveEditBatchReport);
            CancelEditBatchReportCommand = new DelegateCommand(CancelEditBatchReport);
        }

        private Func<string, BatchReportGroup, bool> NameIsDuplicate { get; }

        public BatchReportGroup EditBatchReportGroup { get; }

        public ICommand SaveEditBatchReportCommand   { get; }
        public ICommand CancelEditBatchReportCommand { get; }

        /// <summary>
        /// Stays false unless the save command ran.
        /// </summary>
        public bool SaveEditBatchReportName { get; private set; }

        private string _editBatchReportLabel;
        public string EditBatchReportLabel
        {
            get => _editBatchReportLabel;
            set
            {
                _editBatchReportLabel = value;
                OnPropertyChanged(nameof(EditBatchReportLabel));
                // Validation runs on every assignment, even when the value is unchanged.
                ValidateEditBatchReportLabel();
            }
        }

        private string _editBatchReportLabelError;
        public string EditBatchReportLabelError
        {
            get => _editBatchReportLabelError;
            set
            {
                _editBatchReportLabelError = value;
                OnPropertyChanged(nameof(EditBatchReportLabelError));
                // HasError is derived from the error text, so its change is raised here as well.
                RaisePropertyChanged(nameof(EditBatchReportLabelHasError));
            }
        }

        public bool EditBatchReportLabelHasError => !string.IsNullOrWhiteSpace(EditBatchReportLabelError);

        private void ValidateEditBatchReportLabel()
        {
            // Null, empty and whitespace-only names count as empty and never reach the duplicate
            // callback.
            if (string.IsNullOrWhiteSpace(EditBatchReportLabel))
            {
                EditBatchReportLabelError = "The Batch Report Name cannot be Empty.";    
            }
            else if (NameIsDuplicate(EditBatchReportLabel.Trim(), EditBatchReportGroup ))
            {
                EditBatchReportLabelError = "The name already exists in one of the other Batch Reports.";
            }
            else
            {
                EditBatchReportLabelError = null;
            }
        }

        private void SaveEditBatchReport()
        {
            SaveEditBatchReportName = true;

            CloseEditBatchReport();
        }

        /// <summary>
        /// Before any label has been assigned no validation has run and the error is null, so Save
        /// is allowed in that state.
        /// </summary>
        private bool CanSaveEditBatchReport() => !EditBatchReportLabelHasError;

        private void CancelEditBatchReport() { CloseEditBatchReport(); }

        private void CloseEditBatchReport() { DialogService.Instance.CloseDialogByViewModel(this);  }
    }
}
