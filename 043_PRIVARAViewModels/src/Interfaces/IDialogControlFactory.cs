/*
 * Creates dialog hosts and windows of a given size and resizability, plus a confirmation dialog
 * model, and exposes the parent window. Optional arguments supply singleton content and turn off
 * persistence.
 */
using PRIVARA.ViewModels.Dialog;
using System.Windows;

namespace PRIVARA.ViewModels.Interfaces
{
    public interface IDialogControlFactory
    {
        IDialogHostControl GetDialogHostControl(double height, double width, bool resizable, FrameworkElement singletonContent = null, bool doNotAllowPersistence = false);
        IDialogHostControl GetDialogWindow(FrameworkElement content, string header, double height, double width, bool resizable, double minHeight, double minWidth, bool doNotAllowPersistence = false);
        ConfirmViewModel GetConfirmationDialog();
        Window ParentWindow { get; }
    }
}
