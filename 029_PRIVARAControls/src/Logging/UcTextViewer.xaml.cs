/*
 * Shows a text file in the FlowReader element: OpenFile reads the whole file into a single
 * paragraph and replaces the reader's document, so a missing file leaves the reader showing an
 * empty document.
 */
using System.IO;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PRIVARA.Controls.Logging
{
    /// <summary>
    /// Interaction logic for UcTextViewer.xaml
    /// </summary>
    public partial class UcTextViewer : UserControl
    {

        public UcTextViewer()
        {
            InitializeComponent();
        }

        public void OpenFile(string filename)
        {
            Paragraph paragraph = new Paragraph();
            if (File.Exists(filename))
            {
                paragraph.Inlines.Add(File.ReadAllText(filename));
            }

            FlowDocument flowDocument = new FlowDocument(paragraph);
            this.FlowReader.Document = flowDocument;
        }
    }
}
