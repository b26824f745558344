/*
 * Filter editor control whose Dispose releases the fields list and unhooks attribute events on a
 * FilterEditorViewModel data context. It then passes the name box and the attributes list box,
 * along with the list box's drop target and drag source, to DialogWindow.DetachBehaviors.
 */
using Infragistics.DragDrop;
using System.Windows.Controls;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.SortFilter;
using PRIVARA.ViewModels.SortFilter.Editing;

namespace PRIVARA.Controls.SortFilter
{
    /// <summary>
    /// Interaction logic for ucFilterEditor.xaml
    /// </summary>
    public partial class ucFilterEditor : UserControl, Common.IDisposableComponent
    {
        public ucFilterEditor()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            this.FieldsList.Dispose();

            // Event clearing is skipped when the data context is null or is not a filter editor
            // view model.
            if (this.DataContext is FilterEditorViewModel editor)
            {
                editor.ClearAttributesEvents();
            }

            Custom_Controls.DialogWindow.DetachBehaviors(this.NameBox);
            Custom_Controls.DialogWindow.DetachBehaviors(DragDropManager.GetDropTarget(this.AttributesListBox));
            Custom_Controls.DialogWindow.DetachBehaviors(DragDropManager.GetDragSource(this.AttributesListBox));
            Custom_Controls.DialogWindow.DetachBehaviors(this.AttributesListBox);
        }
    }
}
