/*
 * Hosts a license-file view model built from the given system id and, once the license text box
 * loads, gives it keyboard focus and selects all its text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels.ViewModels.Registration;
using System.Windows.Input;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcLicenseFile.xaml
    /// </summary>
    public partial class UcLicenseFile : UserControl
    {
        public UcLicenseFile(string systemId)
        {
            DataContext = new LicenseFileViewModel(systemId);
            InitializeComponent();
        }

        private void OnLicenseTextBoxLoaded(object sender, RoutedEventArgs e)
        {
            TextBox editor = sender as TextBox;
            if (editor == null) return;
            // Queued on the dispatcher so focus and selection run after the Loaded handler
            // returns.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                Keyboard.Focus(editor);
                editor.SelectAll();
            }));
        }
    }
}
