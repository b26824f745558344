using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// An editor for assigning an Id Code to the Corporate Groupings of an Assignment.
    /// </summary>
    public partial class UcCorpGroupingsAssign : UserControl
    {
        /// <summary>
        /// Class Constructor.
        /// </summary> 
        public UcCorpGroupingsAssign()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Event handler for when the IdCode text box has loaded. Focus and Select the text (for mimic behavior).
        /// </summary> 
        void OnTextBoxLoaded(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null) 
                return;

            // Focus comes before SelectAll so typing replaces the whole existing Id Code.
            textBox.Focus();
            textBox.SelectAll();
        }
    }
}
