/*
 * Code-behind for an annotations grid view that binds to the shared AnnotationsViewModel singleton
 * and runs its edit command when a data cell is double-clicked; Dispose detaches that binding and
 * the grid's custom cell styles.
 */
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.Utilities;
using PRIVARA.Graphics.Annotations;

namespace PRIVARA.Graphics
{
    public partial class UcAnnotations
    {
        public UcAnnotations()
        {
            InitializeComponent();

            // Every instance binds to the same singleton, so they all share one view-model state.
            DataContext = AnnotationsViewModel.Instance;
        }

        public void Dispose()
        {
            DataContext = null;
            DialogWindow.RemoveCustomCellValuePresenterStyles(AnnotationsDataGrid);
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is XamDataGrid))
                return;

            var presenter = PHDWinWPFHelper.TryFindParent<CellValuePresenter>(e.OriginalSource as DependencyObject);
            // Clicks outside a cell, and double-clicks on the Text, EditButton or DeleteButton
            // columns, are ignored.
            if (presenter == null || presenter.Field.Name == "Text" || presenter.Field.Name == "EditButton" || presenter.Field.Name == "DeleteButton")
                return;

            var dataItem = presenter.Record.DataItem as AnnotationDataWrapper;
            if (dataItem == null)
                return;

            if (AnnotationsViewModel.Instance.EditNoteCommand != null && AnnotationsViewModel.Instance.EditNoteCommand.CanExecute(dataItem))
            {
                AnnotationsViewModel.Instance.EditNoteCommand.Execute(dataItem);
                // The event is marked handled only when the command actually ran.
                e.Handled = true;
            }
        }
    }

}
