/*
 * Gives the text field keyboard focus and selects all its text once the field has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.UiCore;
using PRIVARA.Controls.Windows.Special;

namespace BralaNor.Annotations
{
    public partial class AnnotationEditor : UserControl
    {
        public AnnotationEditor ()
        {
            InitializeComponent();
        }

        private void OnEditTextLoaded (object sender, RoutedEventArgs e)
        {
            // Queued on the dispatcher so focus and selection run after the current load work
            // finishes.
            Dispatcher.BeginInvoke (new Action (() =>
            {
                TextField.Focus();
                TextField.SelectAll();
            }));
        }
    }
}
