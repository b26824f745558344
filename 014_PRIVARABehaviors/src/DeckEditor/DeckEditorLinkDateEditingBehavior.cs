/*
 * Adapts the shared link-date editing to deck segments: the date edited is the segment's LinkDate,
 * and editing is cancelled on the first segment while its link date is open.
 */
using PRIVARA.Behaviors.IGGrid;
using PRIVARA.ViewModels;

namespace PRIVARA.Behaviors.DeckEditor
{
    public class DeckEditorLinkDateEditingBehavior : GridLinkDateEditingBehavior<ModelDeckSegmentCl>
    {
        protected override bool Cancel(ModelDeckSegmentCl viewModel)
        {
            // Don't allow on first open link date
            return (viewModel.Sequence == 1) && viewModel.LinkDate.IsOpen;
        }
        protected override CorpLinkDateCl GetLinkDate(ModelDeckSegmentCl viewModel)
        {
            return viewModel.LinkDate;
        }
    }
}
