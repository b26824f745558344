/*
 * Connects a Fonts and Colors view to a shared FontsColorsViewModel instance that is also its data
 * context. The control registers itself with the view model when it is built and when it loads,
 * and unregisters when it unloads. On load, if a UcDialogHostControl hosts it, the host's
 * secondary title is bound to GraphName. Cancel closes through the view model.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Controls.Controls;
using PRIVARA.Utilities;

namespace PRIVARA.Graphics.FontsColors
{
    /// <summary>
    /// Interaction logic for FontsColorsUC.xaml
    /// </summary>
    public partial class FontsColorsUC : UserControl
    {
        private FontsColorsViewModel _viewModel;

        public FontsColorsUC()
        {
            _viewModel = FontsColorsViewModel.Instance;
            _viewModel.SetUserControl(this);

            InitializeComponent();
            DataContext = _viewModel;
        }

        private void FontsColorsCancelButtonClick(object sender, RoutedEventArgs e)
        {
            _viewModel.Close(false);
        }

        private void FontsColorsLoaded(object sender, RoutedEventArgs e)
        {
            UcDialogHostControl uc = this.GetVisualParent<UcDialogHostControl>();
            if (uc != null)
            {
                uc.SetSecondaryTitleBinding(nameof(_viewModel.GraphName), _viewModel);
            }
            // This runs again on each load because unloading clears the reference, so a reloaded
            // control is registered again before Loaded() runs.
            _viewModel.SetUserControl(this);
            _viewModel.Loaded();
        }

        private void FontsColorsUnloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the reference keeps the shared view model from pointing at a control that
            // has left the visual tree.
            _viewModel.SetUserControl(null);
        }
    }
}
