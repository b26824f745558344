/*
 * Hands GridLinkDateEditingBehavior a segment's link date and asks it to cancel only for sequence
 * 1 while that link date is open.
 */
using PRIVARA.Behaviors.IGGrid;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.ModelEditor;

namespace PRIVARA.Behaviors.ModelEditor;

public class ModelEditorLinkDateEditingBehavior : GridLinkDateEditingBehavior<SegmentViewModel>
{
	#region Methods
	protected override bool Cancel(SegmentViewModel viewModel)
	{
		return viewModel.Sequence == 1 && viewModel.LinkDate.IsOpen;
	}
	protected override CorpLinkDateCl GetLinkDate(SegmentViewModel viewModel)
	{
		return viewModel.LinkDate;
	}
	#endregion Methods
}
