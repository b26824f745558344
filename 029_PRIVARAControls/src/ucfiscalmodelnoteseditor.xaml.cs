/*
 * Puts the caret after the existing text whenever a notes TextBox gains focus, so typing continues
 * at the end.
 */
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcFiscalModelNotesEditor.xaml
    /// </summary>
    public partial class UcFiscalModelNotesEditor : UserControl
    {
        public UcFiscalModelNotesEditor()
        {
            InitializeComponent();
        }
        private void TextBoxGotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            TextBox item = (TextBox)sender;
            if (item == null) return;
            // Text.Length puts the caret after the last character; an empty box gives 0.
            item.CaretIndex = item.Text.Length;
        }
    }
}
