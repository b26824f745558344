using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using PRIVARA.Controls.Controls;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// The case a link date is linked to: its name, a button that clears the link, and a case filter
    /// that drops down to pick another case. Its DataContext is the link date.
    /// </summary>
    public class UcCaseBox : UserControl
    {
        private readonly Button _clearCaseButton;
        private readonly Popup _caseFilterPopup;

        public UcCaseBox()
        {
            var caseName = new TextBox { IsReadOnly = true };
            caseName.SetBinding(TextBox.TextProperty, new Binding(nameof(CorpLinkDateCl.SelectedCaseName)) { Mode = BindingMode.OneWay });
            caseName.PreviewMouseLeftButtonUp += (s, e) => ShowCaseFilter(true);

            _clearCaseButton = new Button { Content = "X", Visibility = Visibility.Collapsed };
            _clearCaseButton.Click += OnClearCaseClick;
            DockPanel.SetDock(_clearCaseButton, Dock.Right);

            _caseFilterPopup = new Popup { PlacementTarget = caseName, StaysOpen = false, Child = new UcCaseFind() };

            var panel = new DockPanel();
            panel.Children.Add(_clearCaseButton);
            panel.Children.Add(caseName);
            panel.Children.Add(_caseFilterPopup);
            Content = panel;
        }

        /// <summary>
        /// Set when the box sits in a modal dialog: the case filter then stays open until closed by
        /// code, so clicks in the dialog don't close it.
        /// </summary>
        public bool HostIsModalDialog
        {
            get { return _caseFilterPopup.StaysOpen; }
            set { _caseFilterPopup.StaysOpen = value; }
        }

        /// <summary>
        /// Shows the clear button only while a case is linked.
        /// </summary>
        public void ShowHideClearCaseButton()
        {
            var linkDate = DataContext as CorpLinkDateCl;
            _clearCaseButton.Visibility = linkDate != null && linkDate.SelectedCaseId > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ShowCaseFilter(bool show)
        {
            _caseFilterPopup.IsOpen = show;
        }

        private void OnClearCaseClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is CorpLinkDateCl linkDate)
            {
                linkDate.SelectedCaseId = 0;
            }
            ShowHideClearCaseButton();
        }
    }
}
