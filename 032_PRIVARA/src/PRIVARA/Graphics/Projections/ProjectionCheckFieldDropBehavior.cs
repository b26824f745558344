/*
 * Handles drag enter for projection check fields: it finds the check field around the drag source
 * and the target field, puts both ids into the drop command parameter, and, if validation is
 * enabled, lets the command's CanExecute choose Move or DropNotAllowed.
 */
using Infragistics.DragDrop;
using System.Windows;
using PRIVARA.Behaviors.DragDropNew;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics.Projections
{
    public class ProjectionCheckFieldDropBehavior : ControlDropBehavior
    {
        protected override FrameworkElement GetOverIndicator() => TargetControl.GetDescendantByName(OverDropIndicatorName);

        protected override void DragEnter(DragDropCancelEventArgs e)
        {
            var dragSource = e.DragSource.GetVisualParent<ProjectionCheckField>();
            var dropTarget = e.DropTarget as ProjectionCheckField;

            // Leaves Parameter and the operation type untouched when either side is not a check
            // field.
            if (dragSource is null || dropTarget is null) return;

            Parameter = new DropCommandParameterNew
            {
                Data = dragSource.Id,
                TargetObject = dropTarget.Id
            };

            if (Command is not null && ValidateDropInViewModel)
            {
                e.OperationType = Command.CanExecute(Parameter) ? OperationType.Move : OperationType.DropNotAllowed;
            }
        }
    }
}
