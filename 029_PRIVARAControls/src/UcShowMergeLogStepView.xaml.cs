/*
 * Merge log view that turns each change of the CurrentMessage text box into a new paragraph in a
 * rich text box. The first message creates the flow document; later ones are appended and the box
 * scrolls to the end. Null or empty text is skipped.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcShowMergeLogStepView.xaml
    /// </summary>
    public partial class UcShowMergeLogStepView : UserControl
    {
        public UcShowMergeLogStepView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// One paragraph is added per call, holding the message as a single run.
        /// </summary>
        public void AddMessage(string newMessage)
        {
            if (string.IsNullOrEmpty(newMessage))
                return;
            Run run = new Run(newMessage);
            Paragraph para = new Paragraph();
            Style NN = new Style(typeof(Paragraph));

            NN.Setters.Add(new Setter()
            {
                Property = Paragraph.MarginProperty,
                Value = new Thickness(0, 0, 0, 0)
            });

            para.Inlines.Add(run);

            // The first message creates the document and does not scroll; each later one is
            // appended and scrolled into view.
            if (ResultsListTextBox.Document == null)
            {
                ResultsListTextBox.Document = new FlowDocument(para);
            }
            else
            {
                ResultsListTextBox.Document.Blocks.Add(para);
                ResultsListTextBox.ScrollToEnd();
            }
        }

        /// <summary>
        /// Fires on every text change, so each value CurrentMessage.Text takes becomes its own
        /// line.
        /// </summary>
        private void OnTextMessageChanged(object sender, TextChangedEventArgs e)
        {
            AddMessage(CurrentMessage.Text);
        }
    }
}
