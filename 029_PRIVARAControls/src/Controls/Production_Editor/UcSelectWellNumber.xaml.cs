/*
 * Dialog content that lists well completions, lets the user pick one and reports it through
 * SelectedWellNumber. Each completion is wrapped in a WellNumberItem, whose IsSelected drives the
 * row check box. SelectWellNumber keeps at most one item selected and enables Apply only while one
 * is. The pending choice is published only when Apply is clicked, after which the dialog closes
 * through DialogService, so closing it any other way leaves SelectedWellNumber null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Controls.Controls.Production_Editor
{
    public partial class UcSelectWellNumber : UserControl
    {
        private List<WellNumberItem> _wellNumbers;
        private WellboreCompletionCl _selectedWellNumber;

        public UcSelectWellNumber(List<WellboreCompletionCl> completionsList, bool isCopy)
        {
            InitializeComponent();
            InitializeWellNumbersList(completionsList);
            SelectedWellNumber = null;
            // For a copy the prompt text is replaced; otherwise the text from the markup stays.
            if (isCopy)
            {
                Message.Text = UIResources.ProductionEditorSelectWellNumberOnCopy;
            }
        }

        public WellboreCompletionCl SelectedWellNumber { get; private set; }

        private void ItemLayoutMouseDown(object sender, MouseButtonEventArgs e)
        {
            var layout = sender as FrameworkElement;
            if (layout == null) return;
            var well = layout.DataContext as WellNumberItem;
            if (well == null) return;
            // Clicking a row can only select; clicking a row that is already selected changes
            // nothing.
            if (!well.IsSelected)
                SelectWellNumber(well);
        }

        private void OnWellNumberClick(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            if (cb == null) return;
            var well = cb.DataContext as WellNumberItem;
            if (well == null) return;
            // Unchecking the box clears the selection and disables Apply.
            SelectWellNumber(cb.IsChecked.GetValueOrDefault() ? well : null);
        }

        private void SelectWellNumber(WellNumberItem itemToSelect)
        {
            _selectedWellNumber = itemToSelect?.WorkItem;
            ApplyButton.IsEnabled = _selectedWellNumber != null;
            foreach (var well in _wellNumbers)
            {
                well.IsSelected = well == itemToSelect;
            }
        }

        private void InitializeWellNumbersList(List<WellboreCompletionCl> completionsList)
        {
            // With no completions nothing is bound and no item is preselected.
            if(completionsList==null || !completionsList.Any())
                return;
            _wellNumbers = new List<WellNumberItem>();
            foreach (var wellboreCompletion in completionsList)
            {
                _wellNumbers.Add(new WellNumberItem(wellboreCompletion));
            }
            // The first completion is preselected, so Apply starts enabled whenever the list has
            // items.
            SelectWellNumber(_wellNumbers[0]);
            WellNumbersList.ItemsSource = _wellNumbers;
        }

        private void OnApplyButtonClick(object sender, RoutedEventArgs e)
        {
            SelectedWellNumber = _selectedWellNumber;
            DialogService.Instance.CloseDialogView(this);
        }
    }

    /// <summary>
    /// Selectable wrapper around one completion; it raises IsSelected changes so the row's check
    /// box follows SelectWellNumber.
    /// </summary>
    public class WellNumberItem : NotifiableDataViewModel
    {
        private bool _isSelected;
        public WellNumberItem(WellboreCompletionCl workItem)
        {
            WorkItem = workItem;
        }

        public WellboreCompletionCl WorkItem { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public string WellNumber => WorkItem.WellNumber;
    }
}
