/*
 * Sort editor control whose Dispose releases the fields list and unhooks attribute events on a
 * SortEditorViewModel data context. It passes the name box, the attributes grid and the grid's
 * drop target to DialogWindow.DetachBehaviors, then removes the grid's custom cell value presenter
 * styles.
 */
using System.Windows.Controls;
using Infragistics.DragDrop;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.SortFilter;
using PRIVARA.ViewModels.SortFilter.Editing;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Controls.SortFilter
{
    /// <summary>
    /// Interaction logic for ucSortEditor.xaml
    /// </summary>
    public partial class ucSortEditor : UserControl, Common.IDisposableComponent
    {
        public ucSortEditor()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            this.FieldsList.Dispose();

            if (this.DataContext is SortEditorViewModel editor)
            {
                editor.ClearAttributesEvents();
            }

            Custom_Controls.DialogWindow.DetachBehaviors(this.NameBox);
            // Only the grid's drop target is detached; no drag source is looked up for the grid.
            Custom_Controls.DialogWindow.DetachBehaviors(DragDropManager.GetDropTarget(this.AttributesDataGrid));
            Custom_Controls.DialogWindow.DetachBehaviors(this.AttributesDataGrid);
            Custom_Controls.DialogWindow.RemoveCustomCellValuePresenterStyles(this.AttributesDataGrid);
        }
    }
}
