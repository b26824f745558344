using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Asks before changes are broadcast to the other users. The view model holds no commands, so
    /// the buttons set its DialogResult (Yes to apply, Cancel otherwise) and close its dialog; the
    /// caller's OnDialogClosed reads the result.
    /// </summary>
    public partial class UcBroadcastChangesDialog : UserControl
    {
        public UcBroadcastChangesDialog()
        {
            InitializeComponent();
        }

        private void OnApplyClick(object sender, RoutedEventArgs e)
        {
            Close(PrivaraDialogResults.Yes);
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Close(PrivaraDialogResults.Cancel);
        }

        private void Close(PrivaraDialogResults result)
        {
            if (!(DataContext is BroadcastChangesDialogViewModel viewModel))
                return;

            viewModel.DialogResult = result;
            DialogService.Instance.CloseDialogByViewModel(viewModel);
        }
    }
}
