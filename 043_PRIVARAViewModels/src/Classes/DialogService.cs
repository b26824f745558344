/*
 * DialogService is a single shared instance that shows modal dialogs for view models and keeps a
 * record of which ones are open. Each Show call adds the shown object and its host to _openDialogs
 * before the modal wait and removes them in the host's Closed handler. LightBoxStackPopulated is
 * raised when the count reaches one and LightBoxStackEmpty when it falls to zero. View model
 * dialogs need ControlFactory to build their hosts. The message, error and confirmation helpers
 * each build a ConfirmViewModel, send it through ShowConfirm and Show, and read its DialogResult
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.Common.HelpProvider;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.ViewModels.Classes
{
    /// <summary>
    /// Shows the dialogs of the view models in hosts that the window set as ControlFactory makes,
    /// and the message, confirmation and file dialogs. Without a ControlFactory a message is shown
    /// in a plain message box.
    /// </summary>
    public partial class DialogService
    {
        /// <summary>
        /// Pairs each shown object (view model, view or window) with its host, in the order they
        /// opened. Lookups take the first match by reference, and CloseAllDialogs walks the list in
        /// reverse.
        /// </summary>
        private readonly List<KeyValuePair<object, IDialogHostControl>> _openDialogs = new List<KeyValuePair<object, IDialogHostControl>>();

        public static DialogService Instance { get; } = new DialogService();

        /// <summary>
        /// While this is null, view model dialogs get no host: only confirmations appear, and they
        /// appear in a plain message box.
        /// </summary>
        public IDialogControlFactory ControlFactory { get; set; }

        /// <summary>
        /// Raised when the first dialog opens and when the last one closes.
        /// </summary>
        public event EventHandler LightBoxStackPopulated;
        public event EventHandler LightBoxStackEmpty;

        /// <summary>
        /// Raised with the view model before a view model's dialog opens (confirmations aside);
        /// a handler that cancels it keeps the dialog from opening.
        /// </summary>
        public event CancelEventHandler LightBoxDialogOpening;

        public bool DialogOpen()
        {
            // Counts dialogs opened through any Show overload, including views and windows.
            return _openDialogs.Count > 0;
        }

        /// <summary>
        /// Shows the view model's dialog and waits until it closes; the view model's DialogResult
        /// holds the answer. With showProgressCircle the wait cursor shows until the dialog has
        /// loaded.
        /// </summary>
        public bool? Show(IDialogViewModel viewModel, HelpId? helpId = null, bool allowPersistence = true, bool showProgressCircle = true)
        {
            if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
            // Confirmations skip the opening event, so a handler cannot block the message dialogs.
            if (!(viewModel is ConfirmViewModel))
            {
                var opening = new CancelEventArgs();
                LightBoxDialogOpening?.Invoke(viewModel, opening);
                // A cancelled opening returns null without creating a host and without calling
                // OnDialogClosed.
                if (opening.Cancel) return null;
            }
            if (ControlFactory == null)
            {
                // For a confirmation, DialogResult is set from the message box answer before
                // OnDialogClosed receives it. Other view models get their unchanged DialogResult.
                if (viewModel is ConfirmViewModel confirm) ShowInMessageBox(confirm);
                viewModel.OnDialogClosed?.Invoke(viewModel.DialogResult);
                return null;
            }

            // The fourth argument is null, and the fifth is the inverse of allowPersistence.
            // ShowConfirm passes allowPersistence as false.
            var host = ControlFactory.GetDialogHostControl(viewModel.DefaultHeight, viewModel.DefaultWidth, viewModel.CanResize, null, !allowPersistence);
            host.DataContext = viewModel;
            host.Title = viewModel.DialogTitle;
            host.AutomationId = viewModel.AutomationId;
            host.CloseButtonVisibility = viewModel.HideDialogCloseButton ? Visibility.Collapsed : Visibility.Visible;
            if (helpId.HasValue && host is DependencyObject element) Help.SetTopicId(element, helpId.Value);
            host.Closing += (sender, e) =>
            {
                // If CanCloseDialog returns false, the close is cancelled and the host stays in
                // _openDialogs. The host's CloseButtonPressed flag tells it whether the close
                // button started the close.
                if (viewModel.CanCloseDialog != null && !viewModel.CanCloseDialog(host.CloseButtonPressed)) e.Cancel = true;
            };
            host.Closed += (sender, e) =>
            {
                // The entry is removed before LightBoxStackEmpty and OnDialogClosed run, so their
                // handlers already see this dialog as closed.
                _openDialogs.RemoveAll(pair => ReferenceEquals(pair.Value, host));
                if (_openDialogs.Count == 0) LightBoxStackEmpty?.Invoke(this, EventArgs.Empty);
                viewModel.OnDialogClosed?.Invoke(viewModel.DialogResult);
            };

            if (showProgressCircle)
            {
                MouseManager.SetCursor(true);
                // The wait cursor set on the line above is reset only when the host raises Loaded.
                host.Loaded += (sender, e) => MouseManager.SetCursor(false);
            }

            // The entry must be added before ShowDialog, because ShowDialog blocks until the
            // dialog closes. Lookups such as GetDialogByViewModel made while it is open depend on
            // this entry.
            _openDialogs.Add(new KeyValuePair<object, IDialogHostControl>(viewModel, host));
            if (_openDialogs.Count == 1) LightBoxStackPopulated?.Invoke(this, EventArgs.Empty);
            return host.ShowDialog();
        }

        public object GetDialogByViewModel(object viewModel)
        {
            // When nothing matches, FirstOrDefault returns a default pair, whose Value is null.
            return _openDialogs.FirstOrDefault(pair => ReferenceEquals(pair.Key, viewModel)).Value;
        }

        public void CloseDialogByViewModel(object viewModel)
        {
            (GetDialogByViewModel(viewModel) as IDialogHostControl)?.Close();
        }

        public void HideDialogByViewModel(object viewModel)
        {
            // The host is hidden, not closed, so it stays in _openDialogs and DialogOpen still
            // reports it.
            if (GetDialogByViewModel(viewModel) is UIElement element) element.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// A message with an OK button, and a Cancel button when showCancel is set (Yes and No
        /// buttons when isYesNo is set); true when the user answers OK or Yes.
        /// </summary>
        public bool ShowMessage(string message, string caption, bool showCancel = false, string okText = null, string cancelText = null,
                                PrivaraMessageBoxModes mode = PrivaraMessageBoxModes.Information, Window owner = null, bool isYesNo = false)
        {
            // okText and cancelText become the Yes and No captions. The result starts as Yes when
            // the message has only an OK button, and as Cancel when it has two. That preset is
            // what comes back unless the dialog sets another result.
            var result = ShowConfirm(new ConfirmViewModel
            {
                Message = message,
                DialogTitle = caption,
                MessageBoxButtons = isYesNo ? PrivaraMessageBoxButtons.YesNo : showCancel ? PrivaraMessageBoxButtons.OkCancel : PrivaraMessageBoxButtons.Ok,
                Mode = mode,
                YesButtonText = okText,
                NoButtonText = cancelText,
                DialogResult = showCancel || isYesNo ? PrivaraDialogResults.Cancel : PrivaraDialogResults.Yes
            });
            // Both OK and Yes count as Yes, so the method returns true for either.
            return result == PrivaraDialogResults.Yes;
        }

        public void Error(string message, string caption)
        {
            ShowMessage(message, caption, false, null, null, PrivaraMessageBoxModes.Error);
        }

        public void ShowExceptionError(Exception exception, string caption = "Error")
        {
            // The exception is logged at Info level and marked as not fatal before the message
            // appears.
            LogCl.Instance.GuiLogError(exception, false, LogSubsysEnum.GUI, LogLevelEnum.Info, isFatal: false);
            ShowMessage(exception.ExceptionInfo(), caption, false, null, null, PrivaraMessageBoxModes.Error);
        }

        /// <summary>
        /// An error with its details, for example an exception's, and one button.
        /// </summary>
        public void ShowDetailedError(string details, string caption, string buttonText = "Close", string header = "Error", bool isWarning = false)
        {
            // The header sits on its own line above the details, and buttonText captions the only
            // button.
            ShowMessage(header + Environment.NewLine + details, caption, false, buttonText, null,
                        isWarning ? PrivaraMessageBoxModes.Warning : PrivaraMessageBoxModes.Error);
        }

        public PrivaraDialogResults ShowConfirmationDialog(string message, string caption, PrivaraMessageBoxButtons buttons = PrivaraMessageBoxButtons.YesNo,
                                                          PrivaraMessageBoxModes mode = PrivaraMessageBoxModes.Question)
        {
            // No DialogResult is preset here, so the result is whatever the dialog or the message
            // box leaves in it.
            return ShowConfirm(new ConfirmViewModel { Message = message, DialogTitle = caption, MessageBoxButtons = buttons, Mode = mode });
        }

        /// <summary>
        /// A confirmation the user may ask not to see again: once doNotShowAgain is set the answer
        /// is Yes without asking.
        /// </summary>
        public PrivaraDialogResults ShowApprovedConfirmationDialog(string message, string caption, PrivaraMessageBoxButtons buttons,
                                                                  ref bool doNotShowAgain, PrivaraMessageBoxModes mode = PrivaraMessageBoxModes.Question)
        {
            // Once the flag is true, nothing is shown.
            if (doNotShowAgain) return PrivaraDialogResults.Yes;
            var viewModel = new ConfirmViewModel { Message = message, DialogTitle = caption, MessageBoxButtons = buttons, Mode = mode, CanSaveResponse = true };
            var result = ShowConfirm(viewModel);
            // The flag is overwritten on each shown call. It becomes true only when the box is
            // ticked and the answer is Yes, so a ticked No leaves it false.
            doNotShowAgain = viewModel.SaveResponse && result == PrivaraDialogResults.Yes;
            return result;
        }

        private PrivaraDialogResults ShowConfirm(ConfirmViewModel viewModel)
        {
            // The bool? result of Show is ignored; the answer is read from the view model instead.
            Show(viewModel, null, false);
            return viewModel.DialogResult;
        }

        private static void ShowInMessageBox(ConfirmViewModel viewModel)
        {
            MessageBoxButton buttons;
            switch (viewModel.MessageBoxButtons)
            {
                case PrivaraMessageBoxButtons.Ok:
                    buttons = MessageBoxButton.OK;
                    break;
                case PrivaraMessageBoxButtons.YesNo:
                    buttons = MessageBoxButton.YesNo;
                    break;
                case PrivaraMessageBoxButtons.YesNoCancel:
                // Both three-button sets become Yes/No/Cancel, so their first button maps to Yes
                // and their second to No.
                case PrivaraMessageBoxButtons.RenameSavecpyCancel:
                case PrivaraMessageBoxButtons.SaveDiscardClose:
                    buttons = MessageBoxButton.YesNoCancel;
                    break;
                default:
                    // Any other button set, OkCancel among them, gets OK and Cancel.
                    buttons = MessageBoxButton.OKCancel;
                    break;
            }

            MessageBoxImage image;
            switch (viewModel.Mode)
            {
                case PrivaraMessageBoxModes.Warning:
                    image = MessageBoxImage.Warning;
                    break;
                case PrivaraMessageBoxModes.Error:
                    image = MessageBoxImage.Error;
                    break;
                case PrivaraMessageBoxModes.Question:
                    image = MessageBoxImage.Question;
                    break;
                default:
                    image = MessageBoxImage.Information;
                    break;
            }

            switch (MessageBox.Show(viewModel.Message, viewModel.DialogTitle, buttons, image))
            {
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes:
                    viewModel.DialogResult = PrivaraDialogResults.Yes;
                    break;
                case MessageBoxResult.No:
                    viewModel.DialogResult = PrivaraDialogResults.No;
                    break;
                default:
                    // Cancel, and a box closed without choosing, both give Cancel.
                    viewModel.DialogResult = PrivaraDialogResults.Cancel;
                    break;
            }
        }

        /// <summary>
        /// The file chosen to open, or an empty string when the user cancels.
        /// </summary>
        public string SelectOpenFile(string filter, string fileName, string title)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = filter, Title = title };
            SetStart(dialog, fileName);
            // ShowDialog returns bool?, and only true counts as a choice; false and null give the
            // empty string.
            return dialog.ShowDialog() == true ? dialog.FileName : string.Empty;
        }

        /// <summary>
        /// The file chosen to save to, or an empty string when the user cancels.
        /// </summary>
        public string SelectSaveFile(string filter, string fileName, string title)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = filter, Title = title };
            SetStart(dialog, fileName);
            return dialog.ShowDialog() == true ? dialog.FileName : string.Empty;
        }

        /// <summary>
        /// The folder chosen, or an empty string when the user cancels.
        /// </summary>
        public string SelectFolder(string path, string title)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = title })
            {
                if (!string.IsNullOrEmpty(path))
                    dialog.SelectedPath = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
                return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : string.Empty;
            }
        }

        private static void SetStart(Microsoft.Win32.FileDialog dialog, string fileName)
        {
            // With no fileName, the dialog keeps its own start folder and file name.
            if (string.IsNullOrEmpty(fileName)) return;
            if (Directory.Exists(fileName))
            {
                // An existing folder becomes the start folder and leaves the file name empty.
                dialog.InitialDirectory = fileName;
                return;
            }
            // For D:\work\a.csv, the file name box gets a.csv and the start folder becomes
            // D:\work, but only if that folder exists.
            dialog.FileName = Path.GetFileName(fileName);
            string directory = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(directory) && Directory.Exists(directory)) dialog.InitialDirectory = directory;
        }
    }
}
