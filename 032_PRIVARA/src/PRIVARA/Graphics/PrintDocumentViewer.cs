/*
 * Holds the state and handlers a DocumentViewer uses to print through an XpsDocumentWriter to a
 * given print queue and ticket. The completion handler reports any writer error in a dialog, and
 * in async mode both the completion and cancel handlers call ClearHandlers on the writer. Two data
 * classes travel with it: one for the location and open state of a print dialog window, and one
 * for the layout, margins, image overlay and watermark settings of a batch print job.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents.Serialization;
using System.Windows.Xps;
using System.Windows.Media;
using System.Printing;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics
{
    public partial class PrintDocumentViewer : DocumentViewer
    {
        private bool _isAsync;

        public string Title { get; }

        public PrintQueue PrintQueue { get; }

        public PrintTicket PrintTicket { get; }

        public PrintDocumentViewer(string title, PrintQueue printQueue, PrintTicket printTicket, bool isAsync = false)
        {
            Title = title;
            PrintQueue = printQueue;
            PrintTicket = printTicket;
            _isAsync = isAsync;
        }

        /// <summary>
        /// Handlers are cleared only in async mode.
        /// </summary>
        private void OnXpsDocumentWriterWritingCancelled(object sender, WritingCancelledEventArgs e)
        {
            if (_isAsync)
            {
                ClearHandlers(sender as XpsDocumentWriter);
            }
        }

        /// <summary>
        /// An error is shown to the user before any handler cleanup, and the cleanup happens
        /// whether or not the write failed.
        /// </summary>
        private void OnXpsDocumentWriterWritingCompleted(object sender, WritingCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                DialogService.Instance.ShowExceptionError(e.Error, "Error Printing");
            }
            if (_isAsync)
            {
                ClearHandlers(sender as XpsDocumentWriter);
            }
        }

        // Necessary to allow XpsDocumentWriter to succeed under partial trust in the async scenario.
        private void SetPrintTicketInPartialTrust(object sender, WritingPrintTicketRequiredEventArgs e)
        {
            e.CurrentPrintTicket = PrintTicket;
        }
    }


    public sealed class MovePrintDlgDataCls
    {
        public bool foundHwnd = false;
        public System.IntPtr printDialogHwnd = System.IntPtr.Zero;
        public bool prtDlgOpen = false;
        public Int32 xpos = 0;
        public Int32 ypos = 0;
    }

    public class BatchPrintInfo
    {
        public string printerName;
        public bool isLandscape = true;
        public double chartActualWidth;
        public double chartActualHeight;
        public double marginLeft = 10;
        public double marginTop = 10;
        public double marginBottom = 10;
        public double marginRight = 10;
        public VisualBrush brush;
        public string imageFile = string.Empty;
        public double imageOpacity = .5;
        public double imageX = 200.0;
        public double imageY = 200.0;

        public string waterMarkText = string.Empty;
        public string waterMarkTypeFaceName = "Arial";
        public double waterMarkFontSize = 1.5;
        /// <summary>
        /// FromScRgb takes alpha first, so this gives a half-transparent pure red.
        /// </summary>
        public Color waterMarkColor = System.Windows.Media.Color.FromScRgb(.5F, 1F, 0F, 0F);

    }
}
