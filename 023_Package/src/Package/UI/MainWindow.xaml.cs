/*
 * Code-behind for the main WPF window: on every change it copies the password box's contents into
 * the WindowModel data context, because PasswordBox.Password is not bindable, and it closes the
 * window on the close button.
 */
using System.Windows;
using System.Windows.Controls;

namespace Package.UI
{
    public partial class MainWindow
    {
        public MainWindow()
        {
            this.InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The as-cast leaves the password unset when the data context is null or of another
            // type.
            WindowModel windowModel = this.DataContext as WindowModel;
            if (windowModel != null)
            {
                PasswordBox passwordBox = (PasswordBox)sender;
                windowModel.Password = passwordBox.Password;
            }
        }

        private void CloseButtonClicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
