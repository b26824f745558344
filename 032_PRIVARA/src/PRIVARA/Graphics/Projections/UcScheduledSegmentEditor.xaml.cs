/*
 * Code-behind for an editable Infragistics grid of scheduled segment rows, exposed to other code
 * through IDataGridControl. On load it applies either the ribbon look, pulling optional styles
 * from resources and skipping any that are missing, or the default caret style with a white add
 * button. It then points the paste and select-all menu items and the select-all key binding at
 * SegmentEditorBehavior. A dependency property switches the grid between deferred and immediate
 * scrolling. Date cells cannot be edited on rows that show a link date, and when the control
 * becomes visible with nothing selected or active, the first record is made active.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PRIVARA.Controls;
using PRIVARA.ViewModels.GridEditor;
using PRIVARA.Utilities;
using PRIVARA.Graphics.ViewModels;

namespace PRIVARA.Graphics.Projections
{
    public partial class UcScheduledSegmentEditor : UserControl, IDataGridControl
    {
        /// <summary>
        /// Defaults to false and is read only in the Loaded handler, so changing it after load does
        /// not restyle the grid.
        /// </summary>
        public static DependencyProperty UseRibbonStyleProperty = DependencyProperty.Register(nameof(UseRibbonStyle), typeof(bool), typeof(UcScheduledSegmentEditor), new UIPropertyMetadata(false));
        /// <summary>
        /// Defaults to false; the change callback maps the value onto the grid's ScrollingMode, and
        /// it runs only when the value changes, so leaving it false keeps the mode the markup sets.
        /// </summary>
        public static DependencyProperty DeferredScrollingProperty = DependencyProperty.Register(nameof(DeferredScrolling), typeof(bool), typeof(UcScheduledSegmentEditor), 
            new UIPropertyMetadata(false, OnDeferredScrollingPropertyChanged));

        /// <summary>
        /// Null whenever DataContext is not a ScheduledSegmentEditorViewModel, so callers must
        /// check the result.
        /// </summary>
        public ScheduledSegmentEditorViewModel ViewModel => DataContext as ScheduledSegmentEditorViewModel;
        public XamDataGrid DataGrid => ScheduledSegmentDataGrid;

        public UcScheduledSegmentEditor()
        {
            InitializeComponent();
        }

        #region IDataGridControl Implementation
        public void SetFocus()
        {
            ScheduledSegmentDataGrid.Focus();
        }
        /// <summary>
        /// Explicit implementation that forwards the interface's width to the control's own
        /// ActualWidth.
        /// </summary>
        double IDataGridControl.ActualWidth => ActualWidth;
        #endregion

        /// <summary>
        /// Loaded can fire again when the control is re-added to the visual tree; the caret
        /// resource is guarded against a second add inside ApplyCaretBrushStyle, while the other
        /// assignments simply repeat.
        /// </summary>
        private void OnScheduledSegmentLoaded(object sender, RoutedEventArgs e)
        {
            // Apply the ribbon style if the "UseRibbonStyle" property is true.
            if (UseRibbonStyle) 
                ApplyRibbonStyle();
            else
            {
                // Apply the default caret brush.
                ApplyCaretBrushStyle("DefaultCaretElementStyle");

                // Change forground of AddButton
                AddSchedItemButton.Foreground = Brushes.White;
            }

            // DataContext for Paste using SegmentEditorBehavior's commands:
            PasteMenuItem.DataContext = SegmentEditorBehavior;
            SelectAllMenuItem.DataContext = SegmentEditorBehavior;

            // The key binding gets the command object directly, because a KeyBinding does not use
            // the menu items' DataContext route.
            SelectAllKeyBinding.Command = SegmentEditorBehavior.SelectAllCommand;
        }

        /// <summary>
        /// Every lookup goes through TryFindResource, which returns null for a missing key, so a
        /// missing style leaves that grid setting unchanged instead of throwing.
        /// </summary>
        private void ApplyRibbonStyle()
        {
            // Find the styles defined in the ResourceDictionary.
            var style = TryFindResource("RibbonAddButtonStyle") as Style;
            if (style is not null)
            {
                AddSchedItemButton.Style = style;
                AddSchedItemButton.HorizontalAlignment = HorizontalAlignment.Right;
                AddSchedItemButton.Margin = new Thickness(3);
                // Moves the add button into column 1 of its parent Grid, right-aligned with a
                // small margin, so the ribbon layout differs from the default one.
                Grid.SetColumn(AddSchedItemButton, 1);
            }

            style = TryFindResource("RibbonLabelPresenterStyle") as Style;
            if (style is not null) 
            {
                ScheduledSegmentDataGrid.FieldSettings.LabelPresenterStyle = style;
            }
            
            style = TryFindResource("RibbonCellValuePresenterStyle") as Style;
            if (style is not null) 
            {
                ScheduledSegmentDataGrid.FieldSettings.CellValuePresenterStyle = style;
            }
            
            style = TryFindResource("RibbonDataRecordCellArea") as Style;
            if (style is not null) 
            {
                ScheduledSegmentDataGrid.FieldLayoutSettings.DataRecordCellAreaStyle = style;
            }
            
            style = TryFindResource("RibbonGraphMonthDateStyle") as Style;
            if (style is not null)
            {
                // Indexes FieldLayouts[0], so a field layout must already exist; the field is
                // found by name and skipped if it is absent.
                var field = ScheduledSegmentDataGrid.FieldLayouts[0].Fields.FirstOrDefault(f => f.Name == "ProductDate");
                if (field is not null)
                {
                    field.Settings.EditorStyle = style;
                }
            }

            style = TryFindResource("RibbonGraphValueStyle") as Style;
            if (style is not null)
            {
                var field = ScheduledSegmentDataGrid.FieldLayouts[0].Fields.FirstOrDefault(f => f.Name == "ScaledProductValue");
                if (field is not null)
                {
                    field.Settings.EditorStyle = style;
                }
            }

            // Apply the "MainRibbonControlBackgroundBrush" to the background of the grid.
            var backgroundBrush = TryFindResource("MainRibbonControlBackgroundBrush");
            if (backgroundBrush is not null) 
            {
                // The lookup only confirms the brush exists; a resource reference is set instead
                // of the found brush, so the grid follows later replacements of that resource.
                ScheduledSegmentDataGrid.SetResourceReference(Control.BackgroundProperty, "MainRibbonControlBackgroundBrush");
            }

            // Apply the ribbon Caret brush.
            ApplyCaretBrushStyle("RibbonCaretElementStyle");
            
            // Set the "RecordSelectorExtent" to 1.
            ScheduledSegmentDataGrid.FieldLayoutSettings.RecordSelectorExtent = 1;
        }

        /// <summary>
        /// Keying the style by the CaretElement type in the grid's own resources makes it apply
        /// implicitly to caret elements inside the grid; if the named style is not found, nothing
        /// is added.
        /// </summary>
        private void ApplyCaretBrushStyle(string styleName)
        {
            // Apply the resource key for the CaretElement.  This will control
            // the color of the caret within text editors.
            var resourceKey = typeof(Infragistics.Windows.Editors.CaretElement);

            // The grid must not already contain this resource key because the keys
            // are unique and can be added only once.
            if (!ScheduledSegmentDataGrid.Resources.Contains(resourceKey))
            {
                // Get the Style with the key that matches "styleName"
                if (TryFindResource(styleName) is Style style)
                {
                    // Add the Style to the grid's Resources.
                    ScheduledSegmentDataGrid.Resources.Add(resourceKey, style);
                }
            }
        }

        public bool UseRibbonStyle
        {
            get { return (bool)GetValue(UseRibbonStyleProperty); }
            set { SetValue(UseRibbonStyleProperty, value); }
        }

        public bool DeferredScrolling
        {
            get { return (bool)GetValue(DeferredScrollingProperty); }
            set { SetValue(DeferredScrollingProperty, value); }
        }

        private static void OnDeferredScrollingPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is not UcScheduledSegmentEditor control)
                return;

            // True selects Deferred and false selects Immediate.
            control.ScheduledSegmentDataGrid.ScrollingMode = (bool)e.NewValue ? ScrollingMode.Deferred : ScrollingMode.Immediate;
        }

        /// <summary>
        /// Only ProductDate cells are checked; edit mode is cancelled when the row's
        /// ScheduledSegmentViewModel has DisplayLinkDate set, and other fields, rows without a
        /// record and other item types stay editable.
        /// </summary>
        private void OnSchedSegmentEditModeStarting(object sender, EditModeStartingEventArgs e)
        {
            if (e.Cell.Field.Name != "ProductDate")
            {
                return;
            }

            var rec = e.Cell.Record;
            if (rec is null)
            {
                return;
            }

            if (rec.DataItem is not ScheduledSegmentViewModel vm)
            {
                return;
            }

            if (vm.DisplayLinkDate)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// When the Scheduled Segment is visible, set the active record as the first record
        /// in the data grid.
        /// </summary>
        private void OnScheduledSegmentIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on both show and hide, but acts only on show, with at least one record present
            // and no selected records, selected cells or active record, so an existing selection
            // is never replaced; for example, three records and nothing selected makes the first
            // record active.
            if ((bool)e.NewValue && ScheduledSegmentDataGrid.Records.Any()
                && ScheduledSegmentDataGrid.SelectedItems.Records.Count == 0
                && ScheduledSegmentDataGrid.SelectedItems.Cells.Count == 0
                && ScheduledSegmentDataGrid.ActiveRecord is null)
            {
                ScheduledSegmentDataGrid.ActiveRecord = ScheduledSegmentDataGrid.Records.First();
            }
        }

        private void OnDataGridPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked element to its enclosing DataRecordPresenter, so the row
            // under the pointer is selected by a right click before the mouse-down is handled
            // further.
            DataGridHelper.SelectDataRecordPresenter(PHDWinWPFHelper.TryFindParent<DataRecordPresenter>(e.OriginalSource as DependencyObject));
        }

        private void OnDataGridPreviewKeyDown(object sender, KeyEventArgs e)
        {
        }
    }
}
