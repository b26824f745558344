/*
 * Shows an interaction view model in the DialogWindow created by the base class, sizing it to its
 * content and centering it on an owner window. The owner is the Window that contains the relevant
 * ContentPane when that pane is floating, and the application's main window otherwise. This keeps
 * the dialog from opening behind a floating pane.
 */
using Infragistics.Windows.DockManager;
using PRIVARA.Utilities;
using System.Windows;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.Behaviors.Interaction
{
    public class DockedContentInteractionBehavior : WindowInteractionBehavior<FrameworkElement>
    {
        private const string MainDockManagerName = "XamDockManager1";

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        public override void BeginInteraction(IInteractionViewModel viewModel)
        {
            base.BeginInteraction(viewModel);

            // The view model is both the displayed content and the binding context, and its
            // CanResize and Title shape the window.
            Dialog.Content = viewModel;
            Dialog.DataContext = viewModel;
            Dialog.IsResizable = viewModel.CanResize;
            Dialog.SizeToContent = SizeToContent.WidthAndHeight;
            Dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Dialog.Title = viewModel.Title;

            // If the dialog's document is hosted inside a floating pane, then set the floating window
            // as the owner of the dialog otherwise the dialog might appear behind the floating pane.
            ContentPane pane = GetContentPane();

            if (pane != null && (pane.PaneLocation == PaneLocation.FloatingOnly || pane.PaneLocation == PaneLocation.Floating))
            {
                System.Windows.Window paneWindow = pane.GetAncestorByType<System.Windows.Window>();
                // A floating pane with no Window ancestor still gets the main window as owner.
                Dialog.Owner = paneWindow ?? Application.Current.MainWindow;
            }
            else
            {
                Dialog.Owner = Application.Current.MainWindow;
            }

            DialogService.Instance.Show(Dialog);
        }

        /// <summary>
        /// Walks up from the associated element through ContentPane ancestors until it finds one
        /// whose dock manager is named XamDockManager1. It returns null when there is no
        /// ContentPane or dock manager, or when no ancestor pane belongs to that manager.
        /// </summary>
        private ContentPane GetContentPane()
        {
            ContentPane pane = AssociatedObject?.GetAncestorByType<ContentPane>();

            if (pane == null)
                return null;

            XamDockManager targetDockManager = XamDockManager.GetDockManager(pane);
            if (targetDockManager == null)
                return null;

            string targetDockManagerName = targetDockManager.Name;

            while (targetDockManagerName != MainDockManagerName && pane != null)
            {
                pane = pane.GetAncestorByType<ContentPane>();

                if (pane != null)
                    targetDockManagerName = XamDockManager.GetDockManager(pane).Name;
            }

            return (pane);
        }
    }
}
