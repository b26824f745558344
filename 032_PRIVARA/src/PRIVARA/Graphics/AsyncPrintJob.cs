/*
 * Groups an image with the XPS writer and print ticket used to print it.
 */
using System.Printing;
using System.Windows.Controls;
using System.Windows.Xps;

namespace PRIVARA.Graphics
{
    public struct AsyncPrintJob
    {
        public Image theImage;
        public XpsDocumentWriter theDocWriter;
        public PrintTicket thePrintTicket;
    }
}
