using System.Windows.Xps;

namespace PRIVARA.Graphics
{
    public partial class PrintDocumentViewer
    {
        /// <summary>
        /// Detaches this viewer's handlers from a writer whose asynchronous write has ended.
        /// </summary>
        private void ClearHandlers(XpsDocumentWriter writer)
        {
            if (writer == null)
            {
                return;
            }
            writer.WritingCancelled -= OnXpsDocumentWriterWritingCancelled;
            writer.WritingCompleted -= OnXpsDocumentWriterWritingCompleted;
            writer.WritingPrintTicketRequired -= SetPrintTicketInPartialTrust;
        }
    }
}
