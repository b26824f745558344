/*
 * Merge wizard view that, when loaded with a MergeWizardViewModel as DataContext, finds the
 * hosting DialogWindow for that view model and binds the window's maximum width and height to
 * MaximumWidth and MaximumHeight.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.MergeWizard;

namespace PRIVARA.Controls
{
    public partial class UcMergeWizardView : UserControl
    {
        public UcMergeWizardView()
        {
            InitializeComponent();
        }

        private void OnMergeWizardViewLoaded(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is MergeWizardViewModel vm))
                return;

            DialogWindow dlg = DialogWindow.GetDialog(vm);
            if (dlg == null)
                return;

            // These bindings name no source, so they resolve against the dialog window's own
            // DataContext.
            dlg.SetBinding(MaxWidthProperty, new Binding("MaximumWidth"));
            dlg.SetBinding(MaxHeightProperty, new Binding("MaximumHeight"));
        }
    }
}
