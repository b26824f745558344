using Infragistics.Windows.DataPresenter.Events;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    using PRIVARA.ViewModels;

    /// <summary>
    /// An editor for modifying the Corporate Groupings for an Assignment.
    /// </summary>
    public partial class UcCorpGroupings : UserControl
    {
        /// <summary>
        /// Class Constructor.
        /// </summary> 
        public UcCorpGroupings()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The ViewModel for this control.
        /// </summary> 
        public EditGroupsViewModel ViewModel
        {
            get { return this.DataContext as EditGroupsViewModel; }
        }

        /// <summary>
        /// Event handler for the corp-groupings view model data context change.
        /// </summary> 
        void OnCorpGroupingsDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.ViewModel == null) 
                return;

            // The view model calls this to put the newest row into edit mode; it is set again
            // whenever the data context changes, so a new view model gets the action too.
            this.ViewModel.EditAction = EnterEditModeAction;
        }

        /// <summary>
        /// Setup the selected records to be bindable for the ViewModel.
        /// </summary> 
        void OnSelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            // Rows that are not DataRecords or whose item is not a CustomListItem are dropped, so
            // the view model only ever sees CustomListItem values; an empty selection gives an
            // empty list.
            this.ViewModel.SelectedItems = this.ItemsGrid.SelectedItems
                .OfType<Infragistics.Windows.DataPresenter.DataRecord>()
                .Where(dataRecord => dataRecord.DataItem is CustomListItem)
                .Select(dataRecord => (CustomListItem)dataRecord.DataItem)
                .ToList();
        }

        /// <summary>
        /// Activate the Display cell of the last record and enter edit mode.
        /// </summary> 
        void EnterEditModeAction()
        {
            if (!this.ItemsGrid.Records.Any()) 
                return;

            // The last record is taken as the newly added item; a non-data record such as a group
            // row ends the action with no edit.
            var newRecord = this.ItemsGrid.Records[this.ItemsGrid.Records.Count - 1] as Infragistics.Windows.DataPresenter.DataRecord;
            if (newRecord == null) 
                return;

            // The Display cell must be active before StartEditMode, since the command edits the
            // active cell.
            newRecord.Cells["Display"].IsActive = true;
            this.ItemsGrid.ExecuteCommand(Infragistics.Windows.DataPresenter.DataPresenterCommands.StartEditMode);
        }

        /// <summary>
        /// Select the edited record.
        /// </summary> 
        void OnEditModeEnded(object sender, EditModeEndedEventArgs e)
        {
            this.ItemsGrid.ActiveRecord = e.Cell.Record as Infragistics.Windows.DataPresenter.DataRecord;
            // Clearing first leaves the edited record as the only selected one, which in turn
            // refreshes the view model's selection.
            this.ItemsGrid.SelectedItems.Records.Clear();
            e.Cell.Record.IsSelected = true;
        }
    }
}
