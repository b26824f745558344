/*
 * A reports user control that binds to the shared report view model and, when its grid loads with
 * nothing selected, selects the last record two levels down; Dispose removes a named interaction
 * behavior and unbinds the view model.
 */
using Infragistics.Windows.DataPresenter;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Reports;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcReports.xaml.
    /// </summary>
    public partial class UcReports : UserControl, IDisposableComponent
    {
        /// <summary>Initializes a new instance of the <see cref="UcReports" /> class.</summary>
        public UcReports()
        {
            InitializeComponent();
            // Every instance binds to the same singleton view model.
            DataContext = ReportViewModel.Instance;
        }

        /// <summary>Cleanups this instance.</summary>
        public void Dispose()
        {
            InteractionService.RemoveBehavior("DeleteGroupConfirmation");
            DataContext = null;
        }

        private void XamDataGridLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is not XamDataGrid dataGrid) return;
            // Acts only when nothing is selected yet, so an existing selection is kept.
            if (dataGrid.SelectedItems.Records.Count < 1 && dataGrid.Records.Count > 0)
            {
                var firstlevelRecord = (DataRecord)dataGrid.Records.Last();
                if (firstlevelRecord.ViewableChildRecords.Count > 0)
                {
                    // Selection happens only if the last child of the last top-level record is an
                    // expandable field record that has children; its last child is then selected.
                    if (firstlevelRecord.ViewableChildRecords.Last() is ExpandableFieldRecord secondlevelRecord && secondlevelRecord.ChildRecords.Any())
                    {
                        if (secondlevelRecord.ChildRecords.Last() is DataRecord thirdlevelrecord) thirdlevelrecord.IsSelected = true;
                    }
                }
            }
        }
    }
}
