/*
 * Shows registration details for one system id through a RegistrationViewModel, which the
 * constructor creates and exposes as ViewModel. It opens the network license server, license file
 * and network user controls as non-persistent dialogs.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels.ViewModels.Registration;

namespace PRIVARA.Controls
{

    /// <summary>
    /// Interaction logic for UcRegistration.xaml
    /// </summary>
    public partial class UcRegistration 
    {
        public UcRegistration(string systemId)
        {
            // The view model is created before InitializeComponent, so the XAML bindings see it
            // from the start.
            ViewModel = new RegistrationViewModel(systemId);
            DataContext = ViewModel;
            InitializeComponent();
        }

        public RegistrationViewModel ViewModel { get; }

        private void NetworkLicenseButtonClick(object sender, RoutedEventArgs e)
        {
            // Stretch alignment lets the control fill the dialog host.
            var licenseSever = new UcLicenseServer
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            ViewModels.Classes.DialogService.Instance.ShowNonPersistant(licenseSever, "Network License Server",double.NaN,double.NaN,false,250,200);
        }
        private void SaveAsButtonClick(object sender, RoutedEventArgs e)
        {
            // The license file dialog gets the same system id the view model was built with.
            var licenseFile = new UcLicenseFile(ViewModel.SystemId)
            {

            };
            ViewModels.Classes.DialogService.Instance.ShowNonPersistant(licenseFile, "Save To License File",double.NaN,double.NaN,false,50,200);
        }
        private void NetworkUsersButtonClick(object sender, RoutedEventArgs e)
        {
            var licenseSever = new UcNetworkUsers
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            ViewModels.Classes.DialogService.Instance.ShowNonPersistant(licenseSever, "Current Network License Users", double.NaN, double.NaN, false, 250, 200);
        }
    }
}
