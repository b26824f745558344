/*
 * Rewrites the clipboard values of deck-segment rows while a XamDataGrid copies them. The first
 * segment's StartDate becomes its link text or its short hard date. The last segment's EndDate
 * becomes a resource text and its Length is blanked. The ClipboardCopying handler is hooked on
 * attach and unhooked on detach.
 */
using System.Windows.Interactivity;
using Infragistics.Windows.Editors;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.ViewModels;
using PRIVARA.Resources.Properties;

namespace PRIVARA.Behaviors.DeckEditor
{
    public class DeckEditorCopyBehavior : Behavior<XamDataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.ClipboardCopying += AssociatedObjectClipboardCopying;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.ClipboardCopying -= AssociatedObjectClipboardCopying;
        }

        private void AssociatedObjectClipboardCopying(object sender, ClipboardCopyingEventArgs e)
        {
            // Indices are looked up in the "Standard" layout, and -1 is treated as the field not
            // being among the copied columns, so each column is only rewritten when it was copied.
            FieldLayout layout = AssociatedObject.FieldLayouts["Standard"];
            int endDateIndex = e.GetSourceFieldIndex(layout.Fields["EndDate"]);
            int lengthIndex = e.GetSourceFieldIndex(layout.Fields["Length"]);
            int startDateIndex = e.GetSourceFieldIndex(layout.Fields["StartDate"]);

            // When none of the three columns is in the copy there is nothing to rewrite, so every
            // value stays as copied.
            if (endDateIndex == -1 && lengthIndex == -1 && startDateIndex == -1)
            {
                return;
            }

            int count = e.RecordCount;
            for (int i = 0; i < count; i++)
            {
                // Rows whose data item is not a ModelDeckSegmentCl keep their copied values
                // unchanged.
                ModelDeckSegmentCl viewModel = e.GetSourceRecord(i).DataItem as ModelDeckSegmentCl;
                if (viewModel != null)
                {
                    // Sequence 1 marks the first segment. A link date is copied as its link text,
                    // and otherwise as the hard date in short date format.
                    if (viewModel.Sequence == 1 && startDateIndex != -1)
                    {
                        CellValueHolder holder = e.Values[i, startDateIndex];
                        string text = viewModel.LinkDate.IsLinkDate ? CorpLinkDateCl.GetLinkText(viewModel.LinkDate) : viewModel.LinkDate.HardDate.ToShortDateString();
                        holder.IsDisplayText = true;
                        holder.Value = text;
                    }

                    // This check is separate from the Sequence check above, so a single segment
                    // that is both first and last gets its StartDate, EndDate and Length rewritten
                    // together.
                    if (viewModel.IsLastSequence)
                    {
                        if (endDateIndex != -1)
                        {
                            CellValueHolder holder = e.Values[i, endDateIndex];
                            holder.IsDisplayText = true;
                            holder.Value = UIResources.EclCellText;
                        }
                        if (lengthIndex != -1)
                        {
                            CellValueHolder holder = e.Values[i, lengthIndex];
                            holder.IsDisplayText = true;
                            holder.Value = string.Empty;
                        }
                    }
                }
            }
        }
    }
}
