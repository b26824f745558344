using System.Windows;
using System.Windows.Interactivity;
using Infragistics.DragDrop;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Behaviors.DragDropNew
{
    /// <summary>
    /// Drop behavior for grid cells.
    /// </summary>
    /// <example>
    /// <i:Interaction.Behaviors>
    ///     <dd:CellDropTargetBehavior DropTarget="{StaticResource MemoRecordDropTarget}"/>
    /// </i:Interaction.Behaviors>
    /// </example>
    public class CellDropTargetBehavior : DropTargetBehavior<Infragistics.Windows.DataPresenter.CellValuePresenter>
    {
    }
}
