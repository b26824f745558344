using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIVARA.Graphics.GraphName
{
    /// <summary>
    /// Control for the Rename Graph dialog.
    /// </summary>
    public partial class UcRenameGraph : UserControl
    {
        public UcRenameGraph()
        {
            InitializeComponent();
        }

        private void OnEditorLoaded(object sender, RoutedEventArgs e)
        {
            // Deferred through the dispatcher so focus and selection happen after loading
            // completes; done directly inside Loaded, the focus might not stick.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var textBox = NameEditor;

                textBox.Focus();
                // Selecting the whole name lets typing replace it at once.
                textBox.SelectAll();
            }));
        }

        /// <summary>
        /// This is used so user can easy "enter" to save after made changes, or press escape to cancel whereas previously user had to use the mouse
        /// to press "ok" or "cancel".
        /// </summary>
        private void OnRenameGraphPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each key only acts when its button has a command that can execute now; otherwise the
            // key passes on unhandled.
            if (e.Key == Key.Return && OkButton.Command != null && OkButton.Command.CanExecute(null))
            {
                OkButton.Command.Execute(null);
                // Marks the key handled so the text box and other handlers do not also process it.
                e.Handled = true;
            }
            else if (e.Key == Key.Escape && CancelButton.Command != null && CancelButton.Command.CanExecute(null))
            {
                CancelButton.Command.Execute(null);
                e.Handled = true;
            }
        }
    }
}
