using System.Windows;

namespace PRIVARA.PHDWin
{
    /// <summary>
    /// The program's start. The main window hides itself and opens the login window from its
    /// constructor; it shows itself once a login succeeds, and closing it ends the program.
    /// </summary>
    public partial class App : Application
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            // Not shown here: LoginSucceeded makes the window visible.
            MainWindow = new MainWindow();
        }

        /// <summary>
        /// Tells the user why the program stops, then ends it.
        /// </summary>
        public static void ShutDownApplication(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
            Current.Shutdown();
        }
    }
}
