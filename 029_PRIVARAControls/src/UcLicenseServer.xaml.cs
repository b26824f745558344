/*
 * Hosts a license-server view model and, after construction, queues a dispatcher call that focuses
 * the host text box and selects its text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PRIVARA.ViewModels.ViewModels.Registration;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcLicenseServer.xaml
    /// </summary>
    public partial class UcLicenseServer : UserControl
    {
        public UcLicenseServer()
        {
            DataContext = new LicenseServerViewModel();
            InitializeComponent();
            // Background priority defers the call until work queued at higher priority, such as
            // layout, has run.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                HostTextBox.Focus();
                HostTextBox.SelectAll();
            }));
        }
    }
}
