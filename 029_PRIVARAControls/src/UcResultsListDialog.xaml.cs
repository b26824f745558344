/*
 * Code-behind for a dialog that lists results in ResultsDataGrid and exports them. On load it
 * creates a DataGridExport for the grid and collapses the CaseId and CaseName columns when
 * ResultsListViewModel reports no such values. The export button builds a title from the view
 * model's Title and passes it to the exporter created on load. On unload it clears the
 * DataContext, then disposes the exporter and drops it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    public partial class UcResultsListDialog : UserControl
    {
        public UcResultsListDialog()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Event handler for when the grid is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGridDialogLoaded(object sender, RoutedEventArgs e)
        {
            // A new exporter is created on every load, and the unload handler disposes it, so each
            // load and unload pair owns one instance.
            _exporter = new DataGridExport(ResultsDataGrid);

            // Hide the CaseId or CaseName columns if the values are all empty
            var caseIdField = ResultsDataGrid.DefaultFieldLayout.Fields.FirstOrDefault(f => f.Name == "CaseId");
            // If the layout has no CaseId field, nothing is hidden; otherwise the column is
            // collapsed only when the view model finds no case ids.
            if (caseIdField != null && !ResultsListViewModel.Instance.ResultsContainCaseIds())
                caseIdField.Visibility = Visibility.Collapsed;

            var caseNameField = ResultsDataGrid.DefaultFieldLayout.Fields.FirstOrDefault(f => f.Name == "CaseName");
            if (caseNameField != null && !ResultsListViewModel.Instance.ResultsContainCaseNames())
                caseNameField.Visibility = Visibility.Collapsed;
        }

        private void OnGridDialogUnloaded(object sender, RoutedEventArgs e)
        {
            DataContext = null;
            // The null-conditional call covers an unload with no exporter, and setting it to null
            // keeps a later unload from disposing it twice.
            _exporter?.Dispose();
            _exporter = null;
        }

        private void OnExportButtonClick(object sender, RoutedEventArgs e)
        {
            // An empty or null Title gives "Results Export"; a Title of "Run 1" gives "Run 1
            // Results Export".
            string title = ResultsListViewModel.Instance.Title.IsNullOrEmpty()
                ? "Results Export"
                : $"{ResultsListViewModel.Instance.Title} Results Export";
            _exporter.Export(title);
        }

        private DataGridExport _exporter;
    }
}
