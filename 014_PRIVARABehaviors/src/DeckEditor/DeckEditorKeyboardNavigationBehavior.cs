/*
 * Decides which cells keyboard navigation may activate in the deck editor grid. On product stream
 * rows, only the CapValue cell passes, and only when the stream has decks, its first deck is
 * unpublished, and its cap deck type is Assortments or AssortmentsNonSeq. Length cells of the last
 * deck segment are refused. Every other cell follows the field's AllowEditResolved. Shift
 * navigation on deck segments uses AllowEditResolved alone.
 */
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.ViewModels;
using PRIVARA.Behaviors.IGGrid;
using PRIVARA.ViewModels.ViewModels.DeckEditor;
using PRIVARA.Constants;

namespace PRIVARA.Behaviors.DeckEditor
{
    public class DeckEditorKeyboardNavigationBehavior : KeyboardNavigationBehavior
    {
        protected override bool CellIsActivatable(Cell cell)
        {
            CaseProductStreamCl productStream = cell.Record.DataItem as CaseProductStreamCl;
            if (productStream != null)
            {
                // Only Prod Penalty Cap is activatable, and only for assortment deck types with unpublished deck streams
                if (cell.Field.Name != "CapValue" || productStream.ProdStreamDeckList == null || productStream.ProdStreamDeckList.Count == 0)
                {
                    return false;
                }
                if (productStream.ProdStreamDeckList[0].IsPublished)
                {
                    return false;
                }
                if ((productStream.CapDeckTypesId != (int) DeckTypeEnum.Assortments) && (productStream.CapDeckTypesId != (int) DeckTypeEnum.AssortmentsNonSeq))
                {
                    return false;
                }
            }
            // NOTE: Editing restrictions for deck segments
            ModelDeckSegmentCl deckSegment = cell.Record.DataItem as ModelDeckSegmentCl;
            if ((deckSegment != null) && (cell.Field.Name == "Length"))
            {
                // Disable length cells for last deck segment
                return !deckSegment.IsLastSequence;
            }
            // A product stream CapValue cell that passed the checks above also reaches this line,
            // so it still needs AllowEditResolved to be true.
            return cell.Field.AllowEditResolved;
        }

       protected override bool CellIsShiftActivatable(Cell cell)
        {
            // On deck segments, shift navigation skips the Length rule, so a last segment's Length
            // cell can be activated here when its field allows editing. Other rows get the full
            // CellIsActivatable check.
            if (cell.Record.DataItem as ModelDeckSegmentCl != null)
            {
                return cell.Field.AllowEditResolved;
            }
            return CellIsActivatable(cell);
        }
    }
}
