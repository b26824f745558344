/*
 * Provides a find bar whose Find and Bookmark buttons run routed commands owned by UcCaseList. The
 * Find button's label follows the case list view model's SearchCount. A click or Enter while it
 * reads "Search" disables the button. A later SearchCount change turns it back on.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.CaseList;

namespace PRIVARA.Controls.Controls
{
    /// <summary>
    /// Interaction logic for UcCaseFind.xaml
    /// </summary>
    public partial class UcCaseFind : UserControl
    {
        private List<ColumnStruc> _columns;

        public UcCaseFind()
        {
            InitializeComponent();

            FindButton.Command = UcCaseList.FindNext;
            BookmarkButton.Command = UcCaseList.BookmarkCase;

            // A weak subscription, so the singleton does not keep this control alive after it is
            // discarded, and count changes are still seen while the control is unloaded.
            PropertyChangedEventManager.AddHandler(CaseListViewModel.Instance, CaseListViewModel_PropertyChanged, "SearchCount");
        }

        ~UcCaseFind()
        {
            CaseListViewModel.Instance.PropertyChanged -= CaseListViewModel_PropertyChanged;
        }

        private void CaseListViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SearchCount")
            {
                // A SearchCount of 0 shows "Search", and 3 shows "Find Next"; both cases re-enable
                // the button.
                FindButton.Content = CaseListViewModel.Instance.SearchCount > 0 ? "Find Next" : "Search";
                FindButton.IsEnabled = true;
            }
        }

        public List<ColumnStruc> Columns 
        {
            get { return _columns; }
            set 
            {
                _columns = value;
                ColumnsCombo.ItemsSource = _columns;
                // Assigning a list resets the combo to its first entry.
                ColumnsCombo.SelectedIndex = 0;
            }
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }

        private void FindButton_Click(object sender, RoutedEventArgs e)
        {
            // Compares against the exact label set in the count handler, so the two strings must
            // stay identical.
            if (FindButton.Content.ToString() == "Search")
            {
                FindButton.IsEnabled = false;
            }
        }

        private void UIElement_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Marking the key handled stops Return from being processed further.
                e.Handled = true;
                // Runs the button's command directly; no Click event is raised, so the disable
                // rule is repeated below.
                FindButton.Command.Execute(FindButton);

                if (FindButton.Content.ToString() == "Search")
                {
                    FindButton.IsEnabled = false;
                }
            }
        }
    }

    public class ColumnStruc
    {
        public string Name { get; set; }

        public int Column { get; set; }
    }
}
