/*
 * A combo box whose drop-down is a DataGrid, found in the applied template under
 * PART_PopupDataGrid and filled with the columns declared as this control's content.
 * OnApplyTemplate copies those columns into the grid and attaches its handlers once. After that,
 * selection made in the grid is pushed into the combo box's own selection properties, and clicking
 * a cell closes the drop-down. Opening the drop-down pushes the combo box's current item back into
 * the grid and scrolls to it. Rows can also be enabled or disabled one by one through
 * IsEnabledPath.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace PRIVARA.Controls
{
    [DefaultProperty("Columns")]
    [ContentProperty("Columns")]
    public class MultiColumnComboBox : PrivaraComboBox
    {
        public static readonly DependencyProperty ToggleButtonTemplateProperty;
        public static readonly DependencyProperty DataGridStyleProperty;
        public static readonly DependencyProperty IsEnabledPathProperty;
        public static readonly DependencyProperty VerifyInvalidIndexProperty;

        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look for a default style keyed by this type, and
        /// that style's template has to supply the grid part.
        /// </summary>
        static MultiColumnComboBox()
        {
            ToggleButtonTemplateProperty = DependencyProperty.Register("ToggleButtonTemplate", typeof(ControlTemplate),
                typeof(MultiColumnComboBox), new UIPropertyMetadata(null));

            DataGridStyleProperty = DependencyProperty.Register("DataGridStyle", typeof(Style),
                typeof(MultiColumnComboBox), new UIPropertyMetadata(null));

            IsEnabledPathProperty = DependencyProperty.Register("IsEnabledPath", typeof(string),
                typeof(MultiColumnComboBox), new UIPropertyMetadata(null));

            VerifyInvalidIndexProperty = DependencyProperty.Register("VerifyInvalidIndex", typeof(bool),
                typeof(MultiColumnComboBox), new UIPropertyMetadata(false));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiColumnComboBox),
                new FrameworkPropertyMetadata(typeof(MultiColumnComboBox)));
        }

        private const string PartPopupDataGrid = "PART_PopupDataGrid";
        private DataGrid _popupDataGrid;


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<DataGridColumn> Columns { get; } = new ObservableCollection<DataGridColumn>();

        public override void OnApplyTemplate()
        {
            // The guard keeps columns and handlers from being added twice when the template is
            // applied again. If the part was missing on an earlier pass, a later pass tries again.
            if (_popupDataGrid == null)
            {
                _popupDataGrid = Template.FindName(PartPopupDataGrid, this) as DataGrid;
                if (_popupDataGrid != null)
                {
                    // This copy runs only once, so columns added to Columns afterwards never reach
                    // the grid.
                    foreach (var column in Columns)
                        _popupDataGrid.Columns.Add(column);
                    _popupDataGrid.PreviewMouseDown += PopupDataGridMouseDown;
                    _popupDataGrid.SelectionChanged += PopupDataGridSelectionChanged;
                    _popupDataGrid.LoadingRow += PopupDataGridLoadingRow;
                    _popupDataGrid.UnloadingRow += PopupDataGridUnloadingRow;
                }
            }
            base.OnApplyTemplate();
        }

        private void PopupDataGridLoadingRow(object sender, DataGridRowEventArgs e)
        {
            // The binding has no source, so the path is resolved against the row's DataContext,
            // which is its item. It is set when a row loads and cleared when it unloads, because
            // rows are reused for other items.
            if (!string.IsNullOrWhiteSpace(IsEnabledPath) && e.Row != null)
                e.Row.SetBinding(IsEnabledProperty, new Binding(IsEnabledPath));
        }

        private void PopupDataGridUnloadingRow(object sender, DataGridRowEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(IsEnabledPath) && e.Row != null)
                BindingOperations.ClearBinding(e.Row, IsEnabledProperty);
        }

        private void PopupDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
                return;

            // With VerifyInvalidIndex on, a grid that drops to index -1 while the combo box holds
            // a selection is ignored. For example, grid -1 with combo box 3 leaves 3 selected.
            if (VerifyInvalidIndex && dataGrid.SelectedIndex == -1 && SelectedIndex != -1)
                return;

            // Each property is compared before it is set, so unchanged values raise no extra
            // change notifications.
            if (SelectedItem != dataGrid.SelectedItem)
                SelectedItem = dataGrid.SelectedItem;
            if (SelectedValue != dataGrid.SelectedValue)
                SelectedValue = dataGrid.SelectedValue;
            if (SelectedIndex != dataGrid.SelectedIndex)
                SelectedIndex = dataGrid.SelectedIndex;
            if (SelectedValuePath != dataGrid.SelectedValuePath)
                SelectedValuePath = dataGrid.SelectedValuePath;
        }

        private void PopupDataGridMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is DataGrid)) return;
            var dep = (DependencyObject) e.OriginalSource;

            // Walks up the visual tree from the clicked element until it reaches a cell or a
            // column header. A click on neither, such as on a scroll bar, ends with null and does
            // nothing.
            while (dep != null && !(dep is DataGridCell) && !(dep is DataGridColumnHeader))
                dep = VisualTreeHelper.GetParent(dep);

            if (dep == null) return;

            // A header click stops the walk but leaves the drop-down open, so sorting or resizing
            // columns does not close it.
            if (dep is DataGridCell)
                IsDropDownOpen = false;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Before the grid part exists, selection changes leave the drop-down state alone.
            if (_popupDataGrid == null) return;
            IsDropDownOpen = false;
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            // The grid is synced before the base raises DropDownOpened. Scrolling happens only
            // when the grid actually holds the item.
            _popupDataGrid.SelectedItem = SelectedItem;
            base.OnDropDownOpened(e);
            if (_popupDataGrid.SelectedItem == null) return;
            _popupDataGrid.ScrollIntoView(_popupDataGrid.SelectedItem);
        }

        /// <summary>
        /// Plain wrapper; nothing in this class reads it.
        /// </summary>
        public ControlTemplate ToggleButtonTemplate
        {
            get { return (ControlTemplate)GetValue(ToggleButtonTemplateProperty); }
            set { SetValue(ToggleButtonTemplateProperty, value); }
        }

        public Style DataGridStyle
        {
            get { return (Style)GetValue(DataGridStyleProperty); }
            set { SetValue(DataGridStyleProperty, value); }
        }

        public string IsEnabledPath
        {
            get { return (string) GetValue(IsEnabledPathProperty); }
            set { SetValue(IsEnabledPathProperty, value); }
        }
        /// <summary>
        /// Read only by the grid selection handler.
        /// </summary>
        public bool VerifyInvalidIndex
        {
            get { return (bool)GetValue(VerifyInvalidIndexProperty); }
            set { SetValue(VerifyInvalidIndexProperty, value); }
        }
    }
}
