using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.ViewModels;
using PRIVARA.Constants;

namespace PRIVARA.Behaviors.DeckEditor
{
    public class DeckEditorEditingRestrictionsBehavior : Behavior<XamDataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.EditModeStarting += AssociatedObjectEditModeStarting;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.EditModeStarting -= AssociatedObjectEditModeStarting;
        }

        private void AssociatedObjectEditModeStarting(object sender, EditModeStartingEventArgs e)
        {
            string fieldName = e.Cell.Field.Name;
            // NOTE: Edit mode on prod streams
            CaseProductStreamCl productStream = e.Cell.Record.DataItem as CaseProductStreamCl;
            if (productStream != null)
            {
                // Check for Prod penalty cap for existing saved Streams
                if (productStream.ProdStreamDeckList == null || productStream.ProdStreamDeckList.Count == 0)
                {
                    e.Cancel = true;
                    return;
                }
                if (productStream.ProdStreamDeckList[0].IsPublished)
                {
                    e.Cancel = true;
                    return;
                }
                if ((productStream.CapDeckTypesId != (int) DeckTypeEnum.Assortments) && (productStream.CapDeckTypesId != (int) DeckTypeEnum.AssortmentsNonSeq))
                {
                    e.Cancel = true;
                }
                return;
            }
            // NOTE: Edit mode on deck segment
            ModelDeckSegmentCl deckSegment = e.Cell.Record.DataItem as ModelDeckSegmentCl;
            if (deckSegment != null)
            {
                // NOTE: Always prevent column edit mode for published deck segments
                if (deckSegment.IsPublished)
                {
                    e.Cancel = true;
                    return;
                }
                // Prevent column edit mode for end date and last deck segment
                if (deckSegment.IsLastSequence)
                {
                    // The end date of the last segment is read-only, since its copied text is a
                    // fixed marker.
                    if ((fieldName == "EndDate"))
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                // Prevent column edit mode for start date and not first deck segment
                if (!deckSegment.HasResolvedStartDate && (fieldName == "StartDate"))
                {
                    if (deckSegment.Sequence > 1)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
        }
    }
}
