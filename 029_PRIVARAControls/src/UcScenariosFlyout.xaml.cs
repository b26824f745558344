/*
 * Code-behind for a flyout whose data context is the shared ScenariosFlyoutViewModel singleton,
 * linking Infragistics grid events to it. The constructor may attach a dialog lock bound to the
 * current user's InSingleUser property before it sets the data context. Grid handlers pick field
 * layouts by item type or by the view model's AllCases flag, and pin the view model's own record
 * at the top. On Delete, the handler collects the selected DataRows and passes them to
 * CasesDelete. The interface members only forward Template or do nothing.
 */
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.ViewModels.ScenarioManager;

namespace PRIVARA.Controls
{
    /// <summary>
    /// This is scenario selection control on the flyout pane of scenario manager form
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class UcScenariosFlyout : IFormBuilderComponent, IDisposableComponent
    {
        public UcScenariosFlyout()
        {
            InitializeComponent();
            // The lock is attached unless the user is a power user and the database is also in
            // single-user mode; failing either check is enough to attach it.
            if (!CurrentUserClass.Instance.IsPowerUser || 
                !PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
                DialogLockBehavior.AttachToElement(this, "InSingleUser", CurrentUserClass.Instance, true);
            DataContext = ScenariosFlyoutViewModel.Instance;
        }

        #region IFormBuilderComponent members

        /// <summary>
        /// Implementation of IFormBuilderComponent interface member
        /// </summary>
        ControlTemplate IFormBuilderComponent.Template
        {
            get => Template;
            set => Template = value;
        }

        /// <summary>
        /// Implementation of IFormBuilderComponent interface method
        /// </summary>
        public void OnFormDeactivated() { }

        #endregion

        #region IDisposable members

        /// <summary>
        /// Dispose method
        /// </summary>
        public void Dispose() { }

        #endregion

        #region XamGrid events
        private void XamGridGridAssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
        {
            if (e.Item == null)
                return;
            //if item assign to the first row which is _simulation name part
            if (e.Item is ScenariosFlyoutViewModel)
                e.FieldLayout = XamGrid.FieldLayouts[0];
            //else assign to the second- case section
            else
                e.FieldLayout = XamGrid.FieldLayouts[1];
        }

        private void XamGridGridCaseAssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
        {
            if (e.Item == null)
                return;
            // Example: AllCases true selects CaseGrid's layout at index 1 and false selects index
            // 0, so CaseGrid must define both layouts.
            e.FieldLayout = ScenariosFlyoutViewModel.Instance.AllCases ? 
                CaseGrid.FieldLayouts[1] : 
                CaseGrid.FieldLayouts[0];
        }        

        private void XamGridInitializeRecord(object sender, InitializeRecordEventArgs e)
        {
            if (e.Record == null || !(e.Record is Infragistics.Windows.DataPresenter.DataRecord))
                return;
            // Only the record backed by the view model itself is pinned near the top, so it stays
            // in place above the case rows.
            if ((e.Record as Infragistics.Windows.DataPresenter.DataRecord).DataItem is ScenariosFlyoutViewModel)
            {
                e.Record.FixedLocation = Infragistics.Windows.DataPresenter.FixedRecordLocation.FixedAtNearTop;
                e.Record.IsFixed = true;
            }
        }
        #endregion
        private void XamGridScenarioCasesPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete || !(sender is Infragistics.Windows.DataPresenter.XamDataGrid))
                return;
            var xamGrid = sender as Infragistics.Windows.DataPresenter.XamDataGrid;
            if (xamGrid.SelectedItems == null ||
                xamGrid.SelectedItems.Records == null)
                return;
            // The array is sized to the whole selection, so a selected record that is not a
            // DataRecord leaves a null entry at its index, and CasesDelete receives that null.
            var selectedRows = new DataRow[xamGrid.SelectedItems.Records.Count];
            for (var i = 0; i < xamGrid.SelectedItems.Records.Count; i++)
            {
                var selectedRow = xamGrid.SelectedItems.Records[i] as Infragistics.Windows.DataPresenter.DataRecord;
                if (selectedRow == null)
                    continue;
                // This is a direct cast, so a DataItem that is not a DataRowView throws
                // InvalidCastException.
                var data = (DataRowView)selectedRow.DataItem;
                selectedRows[i] = data.Row;
            }
            ScenariosFlyoutViewModel.Instance.CasesDelete(selectedRows);

        }
    }
}
