/*
 * Drag and drop for qualifier cells in a scenario grid. The drag side takes the value of the cell
 * around the dragged element and cancels the drag when that qualifier cannot be reordered. The
 * drop side targets the enclosing cell and sends the dragged data with the target cell's value to
 * Command. When validation is on and the command rejects the drop, it shows drop-not-allowed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Infragistics.DragDrop;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using PRIVARA.Behaviors.DragDropNew;
using PRIVARA.ViewModels.ScenarioManager;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Behaviors.ScenarioManager;
public class ScenarioQualifierCellDragBehavior : DragBehaviorBase
{
	protected override object GetDragData()
	{

		FrameworkElement? selectedItem = AssociatedObject.AssociatedObject as FrameworkElement;
		if (selectedItem is null)
		{
			return null;
		}

		CellValuePresenter? cell = selectedItem.GetAncestorByType<CellValuePresenter>();
		return cell?.Value;
	}

	protected override void OnAssociatedObjectDragStart(object? sender, DragDropStartEventArgs e)
	{
		// Values that are not qualifiers pass to the base handler without changing Cancel.
		if (GetDragData() is not QualifierViewModel qualifier)
		{
			return;
		}

		e.Cancel = !qualifier.CanReorder;
		base.OnAssociatedObjectDragStart(sender, e);
	}
}

public class ScenarioQualifierCellDropBehavior : ControlDropBehavior
{
	private CellValuePresenter? _cell;

	protected override object GetDataContext()
	{
		// Caches the cell that DragEnter later dereferences, so this must run before DragEnter;
		// the view model is the grid's DataContext, not the cell's.
		_cell = AssociatedObject.AssociatedObject.GetAncestorByType<CellValuePresenter>();
		TargetControl = _cell;
		return _cell.DataPresenter.DataContext;
	}

	protected override FrameworkElement? GetOverIndicator()
	{
		return AssociatedObject.AssociatedObject.GetDescendantByName(OverDropIndicatorName);
	}

	protected override void DragEnter(DragDropCancelEventArgs e)
	{
		Parameter = new DropCommandParameterNew
		{
			Data = e.Data,
			TargetObject = _cell!.Value
		};

		// Move is the default and is kept when there is no command or view-model validation is
		// off.
		e.OperationType = OperationType.Move;
		if (Command == null || !ValidateDropInViewModel)
		{
			return;
		}

		e.OperationType = Command.CanExecute(Parameter) ? OperationType.Move : OperationType.DropNotAllowed;
	}
}
