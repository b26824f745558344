/*
 * Backs the dialog for naming a saved view. The UserViewsCl passed in becomes DataContext. Return
 * and Escape in the label box run the OK and Cancel button commands. On load, focus goes to the
 * text box with its text selected.
 */
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.ViewModels;
using System;
using System.Windows;

namespace PRIVARA.Controls
{
    partial class UcSaveView
    {
        private readonly UserViewsCl _view;

        public UcSaveView()
        {
            InitializeComponent();

            Loaded += (sender, e) => MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
        public UcSaveView(UserViewsCl pView)
        {
            // For example, an empty label with ViewsXamlId 0 marks the view as Insert; any label
            // or a positive id leaves Dirty unchanged.
            if (string.IsNullOrEmpty(pView.Label) && pView.ViewsXamlId <= 0) pView.Dirty = PRIVARA.Common.RecordStatus.Insert;
            _view = pView;
            DataContext = _view;
            InitializeComponent();
        }

        private void OnLabelPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && OKButton.Command != null && OKButton.Command.CanExecute(null))
            {
                OKButton.Command.Execute(null);
                e.Handled = true;
            }
            else
            {
                if (e.Key == Key.Escape && CancelButton.Command != null && CancelButton.Command.CanExecute(null))
                {
                    CancelButton.Command.Execute(null);
                    e.Handled = true;
                }
            }
        }
        private void OnSaveViewLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is not TextBox txt)
                return;
            // Queued on the dispatcher so focus and selection are applied after the current load
            // processing finishes.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Keyboard.Focus(txt);
                txt.SelectAll();
            }));
        }
    }
}
