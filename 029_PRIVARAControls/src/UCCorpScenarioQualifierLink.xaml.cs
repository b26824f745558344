/*
 * Shows the link work list grouped by scenario label and then qualifier type label, and lets the
 * user add, remove, save and reload rows through the view model singletons. The constructor binds
 * to the work list's collection view. Adding a scenario sets _currentAction, and
 * NameText_EditAccepted reads it once the label edit is accepted. Drag-enter selects the hovered
 * row, and Drop then copies that row's ids into a new row and saves it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using PRIVARA.ViewModels;
using PRIVARA.Utilities;
using PRIVARA.Behaviors;
using PRIVARA.Common;

namespace PRIVARA.Controls
{
    public partial class ucCorpScenarioQualifierLink : UserControl
    {
        /// <summary>
        /// Grouping is defined on this view in the constructor, and the view is also the control's
        /// DataContext.
        /// </summary>
        readonly ListCollectionView ICV;
        /// <summary>
        /// The list item under the pointer at a left-button press; while it is non-null, later
        /// presses do not replace it.
        /// </summary>
        ListBoxItem _dragged;
        public enum Action
        {
            NoAction,
            InsertScenario,
            RemoveScenario
        }

        /// <summary>
        /// Set to InsertScenario by AddScenario and reset to NoAction by NameText_EditAccepted
        /// after it inserts the scenario record.
        /// </summary>
        protected Action _currentAction;

        #region Start

        public ucCorpScenarioQualifierLink()
        {
            InitializeComponent();
            // In the designer the view model singletons are not touched, so ICV stays null and no
            // DataContext is set.
            if ((bool)DesignerProperties.IsInDesignModeProperty.
            GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return;
            }
            ICV = CorpScenarioQualifierLinkViewModel.Instance.WorkList.CollectionView;
                        // Clearing first leaves exactly two group levels, scenario label outermost
                        // and qualifier type label inside, whatever grouping the view already had.
                        ICV.GroupDescriptions.Clear();
            ICV.GroupDescriptions.Add(new PropertyGroupDescription() { PropertyName = "CorpScenarioLabel"});                        
            ICV.GroupDescriptions.Add(new PropertyGroupDescription() { PropertyName = "CorpQualifierTypeLabel"});
            DataContext = ICV;
        }
        private void _MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((bool)DesignerProperties.IsInDesignModeProperty.
           GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return;
            }
            if (_dragged != null)
            {
                return;
            }

            // Walks from the element hit at the pointer up the visual tree until a ListBoxItem
            // appears; a press outside any item reaches the root and leaves _dragged null.
            for (var el = CorpQualfierTypeList.InputHitTest(e.GetPosition(CorpQualfierTypeList)) as UIElement; el != null; el = VisualTreeHelper.GetParent(el) as UIElement)
            {
                if (el is ListBoxItem)
                {
                    _dragged = (ListBoxItem)el;

                    return;
                }
            }
        }


        private void RefreshFromWorkListButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshFromWorkList();
        }

        private void RefreshFromDiskButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshFromDisk();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            Save();
            // Reloading after the save makes the list show the stored state.
            RefreshFromDisk();
        }

        private void AddScenarioButton_Click(object sender, RoutedEventArgs e)
        {
            AddScenario();
        }

        protected void AddScenario()
        {
            _currentAction = Action.InsertScenario;
            var vm = new CorpScenarioQualifierLinkCl();
            CorpScenarioQualifierLinkViewModel.Instance.WorkList.Add(vm);
            RefreshFromWorkList();
            // Selecting the new row lets the container generator return its container, and the
            // GroupItem that encloses it is found from there.
            CorpQualfierTypeList.SelectedItem = vm;
            GroupItem gi = PHDWinWPFHelper.GetVisualParent<GroupItem>(
                CorpQualfierTypeList.ItemContainerGenerator.ContainerFromItem(CorpQualfierTypeList.SelectedItem) as FrameworkElement);

            if (gi != null)
            {
                // Turns on edit mode in the group header's "NameText" block so the user can type a
                // label; if either lookup fails, the row is still added but no edit starts.
                var namedElement = gi.Template.FindName("NameText", gi) as Controls.EIP.EditableTextBlock;
                if (namedElement != null)
                {
                    namedElement.IsEditMode = true;
                }
            }
        }

        protected void Save()
        {
            CorpScenarioQualifierLinkViewModel.Instance.Save();
        }

        protected void RefreshFromWorkList()
        {
            CorpScenarioQualifierLinkViewModel.Instance.Refresh();
        }

        protected void RefreshFromDisk()
        {
            CorpScenarioQualifierLinkViewModel.Instance.Load();
        }
        #endregion

        private void DataItemBorder_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("CorporateQualifier"))
            {
                // The target is the row that DataItemBorder_DragEnter selected. The new row copies
                // its scenario, qualifier and type ids, so it falls into the same group.
                var vm = CorpQualfierTypeList.SelectedItem as CorpScenarioQualifierLinkCl;
                var obj = e.Data.GetData("CorporateQualifier"); ;
                int i = CorpQualfierTypeList.SelectedIndex;
                var newRow = new CorpScenarioQualifierLinkCl();
                newRow.CorpQualifierId = vm.CorpQualifierId;
                newRow.CorpQualifierTypeId = vm.CorpQualifierTypeId;
                newRow.CorpScenarioId = vm.CorpScenarioId;
                CorpScenarioQualifierLinkViewModel.Instance.WorkList.Add(newRow);
                                CorpQualfierTypeList.SelectedItem = newRow;
                // A drop while index 3 is selected ends with index 4 selected.
                CorpQualfierTypeList.SelectedIndex = i + 1;
                // The dropped row is stored at once, while a row added through AddScenario waits
                // for the Save button.
                CorpScenarioQualifierLinkViewModel.Instance.Save();
            }

                    }

        private void DataItemBorder_DragEnter(object sender, DragEventArgs e)
        {
            // Drags without "CorporateQualifier" data, and drags whose source is this handler's
            // own element, get no drop effect.
            if (!e.Data.GetDataPresent("CorporateQualifier") || sender == e.Source)
            {
                
                e.Effects = DragDropEffects.None;
                return;
            }
            var container = FindAnchestor<ListBoxItem>(sender as DependencyObject);
            // Selecting the hovered row is how Drop learns its target.
            CorpQualfierTypeList.SelectedItem = container == null ? null : CorpQualfierTypeList.ItemContainerGenerator.ItemFromContainer(container);
        }

        private void RemoveScenarioQualifierLinkButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = CorpQualfierTypeList.SelectedItem as CorpScenarioQualifierLinkCl;
            CorpScenarioQualifierLinkViewModel.Instance.WorkList.Remove(vm);
        }
        /// <summary>
        /// Returns current itself when it is already a T, and null when no ancestor up to the root
        /// matches.
        /// </summary>
        private static T FindAnchestor<T>(DependencyObject current) where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            } while (current != null);
            return null;
        }

        private void MoveScenarioQualifierLinkUpButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void MoveScenarioQualifierLinkDownButton_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Only after an AddScenario flow does this insert a scenario record with a placeholder
        /// label and save it. The list is reloaded from disk in every case.
        /// </summary>
        private void NameText_EditAccepted(object sender, RoutedEventArgs e)
        {
            if (_currentAction == Action.InsertScenario)
            {
                var vm = new CorpScenarioCl();
                // The record is marked with insert status before CorpScenarioViewModel saves it.
                vm.Dirty = RecordStatus.Insert;
                vm.Label = "<Update Scenario Label>";
                CorpScenarioViewModel.Instance.WorkList.Add(vm);
                CorpScenarioViewModel.Instance.Save();
                _currentAction = Action.NoAction;
            }
            RefreshFromDisk();
        }

        private void NameText_EditRejected(object sender, RoutedEventArgs e)
        {

        }
    }
}
