using PRIVARA.Common;
using Infragistics.Windows.DataPresenter;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIVARA.Controls
{
    using PRIVARA.Controls.Custom_Controls;
    using PRIVARA.ViewModels.Classes;

    /// <summary>
    /// A utility for managing (backup/restore) the database.
    /// </summary>
    public partial class UcDatabaseManager : UserControl, IDisposableComponent
    {
        /// <summary>
        /// Class Constructor.
        /// </summary> 
        public UcDatabaseManager()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Detach behaviors from the XamDataGrid on closing the editor.
        /// </summary> 
        public void Dispose()
        {
            // Both grids have behaviors attached, and each is detached here so neither keeps this
            // editor alive after it closes.
            DialogWindow.DetachBehaviors(this.DatabasesGrid);
            DialogWindow.DetachBehaviors(this.BackupsGrid);

            // Clearing the data context releases the view model and drops the bindings to it.
            this.DataContext = null;
        }

        /// <summary>
        /// Close the editor.
        /// </summary> 
        void CloseExecuted(object sender, ExecutedRoutedEventArgs e) => DialogService.Instance.CloseDialogView(this);

        /// <summary>
        /// Window Closing Event handler.
        /// </summary> 
        public void WindowClosingHandler(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Window Closed Event handler.
        /// </summary> 
        public void WindowClosedHandler(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Preview keyboard events to filter out all but the copy and selected commands.
        /// </summary> 
        void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Navigation keys pass through unhandled, so the text can be scrolled and selected but
            // not edited.
            switch (e.Key)
            {
                case Key.PageUp:
                case Key.PageDown:
                case Key.Up:
                case Key.Down:
                case Key.Left:
                case Key.Right:
                case Key.Home:
                case Key.End:
                    break;
                case Key.A:
                case Key.C:
                    // Only Ctrl+A and Ctrl+C get through, for select-all and copy; a plain A or C
                    // is blocked like any other key.
                    if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                        return;
                    e.Handled = true;
                    break;
                default:
                    // Any other key, including Delete, Backspace and typed characters, is marked
                    // handled so the text stays read-only.
                    e.Handled = true;
                    break;
            }
        }
    }
}
