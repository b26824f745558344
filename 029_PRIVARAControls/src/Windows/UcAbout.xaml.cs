/*
 * Shows a modal About box that is created only through ShowAboutDialog, owned by the main window.
 * On Loaded it fills its text from ApplicationMenuInfoBehavior. Its buttons open the registration
 * dialog or the help email link and close the window, and its header can be dragged to move the
 * window. DialogWindow.CustomWindowIsOpen is true while the dialog is shown.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using PRIVARA.Controls.Behaviors;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.Resources.Properties;

namespace PRIVARA.Controls.Windows
{
    /// <summary>
    /// Interaction logic for UcAbout.xaml
    /// </summary>
    public partial class UcAbout : Window
    {
        /// <summary>
        /// Private, so the only way to open the window is through ShowAboutDialog.
        /// </summary>
        private UcAbout()
        {
            this.InitializeComponent();
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnAboutDialogLoaded(object sender, RoutedEventArgs e)
        {
            this.PART_Title.Text = "About " + ApplicationMenuInfoBehavior.ApplicationName;

            // The name is shown in bold at size 14 and the version follows it in the same text
            // block. The inlines are cleared first so they are not added twice.
            this.PART_ProductNameVersion.Inlines.Clear();
            this.PART_ProductNameVersion.Inlines.Add(new Run
                {
                    Text = ApplicationMenuInfoBehavior.ApplicationName,
                    FontSize = 14.0,
                    FontWeight = FontWeights.Bold
                });
            this.PART_ProductNameVersion.Inlines.Add(new Run
                {
                    Text = ApplicationMenuInfoBehavior.ApplicationVersion
                });
            this.PART_ProductDescription.Text = ApplicationMenuInfoBehavior.ApplicationDescription;
            this.PART_Copyright.Text = ApplicationMenuInfoBehavior.ApplicationCopyright;
            this.PART_LicenseInfo.Text = "Licensed to " + ApplicationMenuInfoBehavior.LicensedTo;
            this.PART_SystemInfo.Text = "System ID " + ApplicationMenuInfoBehavior.SystemIdString;
        }

        private void OnOpenRegistrationDialog(object sender, RoutedEventArgs e)
        {
            ApplicationMenuInfoBehavior.OpenRegistrationDialog();
        }

        private void OpenTechSupportEmailClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any failure to launch the link is swallowed, and the dialog stays open.
                Process.Start(UIResources.LaunchHelpEmailUrl);
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception ex)
            {
            }
        }

        private void OnHeaderMouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is pressed, so this check is required.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        public static void ShowAboutDialog()
        {
            try
            {
                UcAbout aboutDialog = new UcAbout();
                aboutDialog.Owner = Application.Current.MainWindow;
                DialogWindow.CustomWindowIsOpen = true;
                aboutDialog.ShowDialog();
            }
            finally
            {
                // Runs in finally so the flag is reset even if creating or showing the dialog
                // throws.
                DialogWindow.CustomWindowIsOpen = false;
            }
        }
    }
}
