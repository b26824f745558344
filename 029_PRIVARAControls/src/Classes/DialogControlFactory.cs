/*
 * Builds dialog hosts and confirmation view models for the view-model layer, which sees them only
 * through IDialogControlFactory. Every host is a new UcDialogHostControl tied to the window passed
 * to the constructor, so that window must exist before any dialog is requested.
 */
using System.Windows;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.Controls.Classes
{
    public class DialogControlFactory : IDialogControlFactory
    {
        #region Constructors

        public DialogControlFactory(Window parentWindow)
        {
            ParentWindow = parentWindow;
        }

        #endregion
        #region Properties

        public Window ParentWindow { get; }

        #endregion
        #region IDialogControlFactory Members

        public IDialogHostControl GetDialogHostControl(double height, double width, bool resizable, FrameworkElement singletonContent = null, bool doNotAllowPersistence = false)
        {
            // The header is passed as null, and singletonContent, when given, becomes the host's
            // content.
            return new Controls.UcDialogHostControl(height, width, resizable, ParentWindow, null, singletonContent, doNotAllowPersistence);
        }

        public IDialogHostControl GetDialogWindow(FrameworkElement content, string header, double height, double width, bool resizable, double minHeight, double minWidth, bool doNotAllowPersistence = false)
        {
            // Unlike GetDialogHostControl, this supplies a header, stretches the content to fill
            // the host and applies the minimum sizes.
            var dialog = new Controls.UcDialogHostControl(height, width, resizable, ParentWindow, header, content, doNotAllowPersistence)
                         {
                             HorizontalContentAlignment = HorizontalAlignment.Stretch,
                             VerticalContentAlignment = VerticalAlignment.Stretch, MinHeight = minHeight, MinWidth = minWidth
                         };
            return dialog;
        }

        public ConfirmViewModel GetConfirmationDialog()
        {
            // Each call returns a fresh view model, so no confirmation state carries over from one
            // dialog to the next.
            return new ConfirmViewModel();
        }

        #endregion
    }
}
