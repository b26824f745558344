/*
 * Code-behind for the batch report name editor. On load it focuses the name box and selects its
 * text. Return runs the save button's command when that command can execute, and Escape runs the
 * cancel command.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIVARA.ViewModels.ViewModels.Reports.BatchReports
{
    /// <summary>
    /// Interaction logic for AddEditReport.xaml
    /// </summary>
    public partial class AddEditReport : UserControl
    {
        public AddEditReport() { InitializeComponent(); }

        /// <summary>
        /// Queued through the dispatcher so the focus and selection run after the current Loaded
        /// handling returns.
        /// </summary>
        private void OnEditorLoaded(object sender, System.Windows.RoutedEventArgs e) { Dispatcher.BeginInvoke(new System.Action(() => { NameEditor.Focus(); NameEditor.SelectAll(); })); }

        private void OnRenameGraphPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled keys stop there; Return with a save command that cannot run is left
            // unhandled and passes on.
            if (e.Key == Key.Return && SaveButton.Command != null && SaveButton.Command.CanExecute(null))
            {
                SaveButton.Command.Execute(null);

                e.Handled = true;
            }
            else if (e.Key == Key.Escape && CancelButton.Command != null)
            {
                CancelButton.Command.Execute(null);

                e.Handled = true;
            }
        }
    }
}
