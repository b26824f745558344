/*
 * Backs the import options dialog. On construction it builds one record per import data type, each
 * set to that type's default option, wires OK and Cancel to close the dialog, and sets the
 * dialog's title and sizing. Each record works out for itself which options its type may use.
 * After closing, the caller reads the chosen options from ImportOptions and reads DialogResult,
 * which is Yes after OK and Cancel after the Cancel command or when left at its initial value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.ViewModels.Non_Generated_ViewModels
{
    public class ImportOptionsViewModel : IDialogViewModel
    {
        private IList<ImportOptionRecordViewModel> _importOptions;
        private string _automationId;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportOptionsViewModel"/> class
        /// </summary>
        public ImportOptionsViewModel()
        {
            // The list is filled before anything else, so ImportOptions is populated as soon as
            // construction ends.
            GenerateDefaultOptionsList();
            OkCommand = new DelegateCommand(OkCommandExecute);
            CancelCommand = new DelegateCommand(CancelCommandExecute);

            DialogTitle = "Import Options";
            // Height and width are left as NaN rather than fixed numbers, with the minimums
            // bounding the dialog at 500 wide by 300 high.
            DefaultHeight = double.NaN;
            DefaultWidth = double.NaN;
            MinimumHeight = 300;
            MinimumWidth = 500;
            // Starts as Cancel, so within this class only OkCommandExecute turns it into Yes.
            DialogResult = PrivaraDialogResults.Cancel;
        }

        /// <summary>
        /// Gets the collection of import options
        /// </summary>
        public IList<ImportOptionRecordViewModel> ImportOptions
        {
            get
            {
                // Created lazily, so the getter never returns null.
                if (_importOptions == null)
                {
                    _importOptions = new List<ImportOptionRecordViewModel>();
                }

                return _importOptions;
            }
        }

        public string AutomationId
        {
            get
            {
                return _automationId;
            }

            set
            {
                _automationId = value;
            }
        }

        /// <summary>
        /// Gets or sets the OK button command
        /// </summary>
        public ICommand OkCommand { get; set; }

        /// <summary>
        /// Gets or sets the cancel button command
        /// </summary>
        public ICommand CancelCommand { get; set; }
        public string FormIdQualifier { get; set; }
        public string DialogTitle { get; set; }
        public string DialogRightTitle { get; set; }
        public bool CanResize { get; set; }
        public double DefaultWidth { get; set; }
        public double DefaultHeight { get; set; }
        public double MinimumWidth { get; set; }
        public double MinimumHeight { get; set; }
        public PrivaraDialogResults DialogResult { get; set; }
        public Action<PrivaraDialogResults> OnDialogClosed { get; set; }
        public Func<bool, bool> CanCloseDialog { get; set; }
        
        public bool HideDialogCloseButton => false;

        public void Dispose()
        {
        }

        /// <summary>
        /// Populates the options list
        /// </summary>
        private void GenerateDefaultOptionsList()
        {
            // Walks every value of the enum; a type with no case below hits continue, which moves
            // on to the next enum value, so that type gets no record.
            foreach (ImportDataTypeEnum thisType in System.Enum.GetValues(typeof(ImportDataTypeEnum)).Cast<ImportDataTypeEnum>())
            {
                ImportOptionEnum defaultOption;
                switch (thisType)
                {
                    case ImportDataTypeEnum.Projections:
                    case ImportDataTypeEnum.Ownership:
                    case ImportDataTypeEnum.Investments:
                    case ImportDataTypeEnum.Prices:
                    case ImportDataTypeEnum.Expenses:
                    case ImportDataTypeEnum.Taxes:
                    case ImportDataTypeEnum.MonthlyProduction:
                    case ImportDataTypeEnum.DailyProduction:
                    case ImportDataTypeEnum.TestData:
                    case ImportDataTypeEnum.WellboreData:
                        // These ten types default to ClearAllData; for example, Prices yields a
                        // record preset to that option.
                        defaultOption = ImportOptionEnum.ClearAllData;
                        break;
                    case ImportDataTypeEnum.Memos:
                        // Memos default to replacing overlapping entries and appending new ones.
                        defaultOption = ImportOptionEnum.ReplaceOverlappingAppendNew;
                        break;
                    case ImportDataTypeEnum.GeneralInfo:
                    case ImportDataTypeEnum.IdCodes:
                        // General info and id codes are not imported by default; their records
                        // enable only DoNotImport and OnlyAppendNew.
                        defaultOption = ImportOptionEnum.DoNotImport;
                        break;
                    default:
                        continue;
                }

                ImportOptions.Add(new ImportOptionRecordViewModel(thisType, defaultOption));
            }
        }

        /// <summary>
        /// Handles the OK button execution
        /// </summary>
        private void OkCommandExecute()
        {
            // The result is set before the close call so that it is already in place when the
            // dialog service closes this view model.
            DialogResult = PrivaraDialogResults.Yes;
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        /// <summary>
        /// Handles the CANCEL button execution
        /// </summary>
        private void CancelCommandExecute()
        {
            DialogResult = PrivaraDialogResults.Cancel;
            DialogService.Instance.CloseDialogByViewModel(this);
        }
    }
}
