/*
 * Two ribbon handlers for the main window: one makes a target ribbon button run the same command
 * as a source button, and the other opens the project properties control in a dialog.
 */
using Infragistics.Windows.Ribbon;
using PRIVARA.Controls;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Preferences;
using PRIVARA.ViewModels.ViewModels;
using System.Windows;
using System.Windows.Input;

using PRIVARA.Resources.Properties;
using Keyboard = System.Windows.Input.Keyboard;
using Key = System.Windows.Input.Key;
using Binding = System.Windows.Data.Binding;
using Application = System.Windows.Application;

namespace PRIVARA.PHDWin
{
    public partial class MainWindow 
    {
        /// <summary>
        /// The target gets a binding to the source's Command, not a copy, so the target keeps
        /// following the source if its Command is set again later.
        /// </summary>
        private void InitializeButtonClone(RibbonCustomButton sourceButton, RibbonCustomButton targetButton)
        {
            // If either button is missing, nothing is bound and the target keeps whatever command
            // it already had.
            if (sourceButton == null || targetButton == null)
                return;

            targetButton.SetBinding(System.Windows.Controls.Primitives.ButtonBase.CommandProperty, new Binding("Command") { Source = sourceButton});       
        }

        /// <summary>
        /// Method to manage manage portfolios.
        /// </summary>
        /// <param name="sender">object.</param>
        /// <param name="e">e.ea argument.</param>
        private void OnManageManagePortfolios(object sender, RoutedEventArgs e)
        {
            // Stretching both ways lets the properties control fill the space the dialog gives it.
            var properties = new UcProjectProperties { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
            DialogService.Instance.Show(properties, UIResources.PWLabel, 530, 400, true, 330, 350);
        }
    }
}
