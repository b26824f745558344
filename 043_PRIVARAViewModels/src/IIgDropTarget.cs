/*
 * One handler for each Infragistics drag-and-drop stage: start, enter, over, leave, drop and end.
 * Each handler takes a sender and that stage's event args.
 */
using Infragistics.DragDrop;

namespace PRIVARA.ViewModels
{
	public interface IIgDropTarget
	{
		void DragStart(object sender, DragDropStartEventArgs e);
		void DragOver(object sender, DragDropMoveEventArgs e);
		void DragLeave(object sender, DragDropEventArgs e);
		void DragEnter(object sender, DragDropCancelEventArgs e);
		void DragEnd(object sender, DragDropEventArgs e);
		void Drop(object sender, DropEventArgs e);
	}
}
