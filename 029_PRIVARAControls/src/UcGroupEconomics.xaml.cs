using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.Core.Extensions;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.GroupEconomics;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcGroupEconomics.xaml
    /// </summary>
    public partial class UcGroupEconomics : UserControl, IFormBuilderComponent
    {
        public UcGroupEconomics()
        {
            InitializeComponent();

            // Every instance shares the singleton view model, so it is the same object across all
            // views.
            DataContext = GroupEconomicsViewModel.Instance;
            GroupEconomicsViewModel.Instance.OnViewOpened();
        }

        public void Dispose()
        {
            GroupEconomicsViewModel.Instance.DisposeViewModel();
            this.DataContext = null;
        }

        public void OnFormDeactivated()
        {
        }

        /// <summary>This event occurs when the user pressed the DELETE key on the selected case(s)</summary>
        private void OnCasesDataGridRecordsDeleting(object sender, RecordsDeletingEventArgs e)
        {
            var sourceDataGrid = e.OriginalSource.As<XamDataGrid>();
            if (sourceDataGrid == null) return;

            var casesToDelete = new List<DataRow>();
            // The grid's own confirmation prompt is suppressed, so deletion happens at once.
            e.DisplayPromptMessage = false;
            // Selected records that are not DataRecords backed by a DataRowView are skipped rather
            // than treated as errors.
            foreach (var record in sourceDataGrid.SelectedItems.Records)
            {
                var dataRecord = record.As<DataRecord>();
                if (dataRecord == null) continue;
                var dataView = dataRecord.DataItem.As<DataRowView>();
                if (dataView == null) continue;

                var dataRow = dataView.Row.As<DataRow>();
                if (dataRow != null) casesToDelete.Add(dataRow);
            }

            // With nothing collected, the view model is not called.
            if (!casesToDelete.Any()) return;
            GroupEconomicsViewModel.Instance.DeleteCases(casesToDelete.ToArray());
        }

        private void OnGroupEconomicsLoaded(object sender, RoutedEventArgs e)
        {
            // Outside a UcEditForm the flag is never set and the layout is not adjusted here.
            var parent = this.TryFindParent<UcEditForm>();
            if (parent == null) return;

            // The Editor Ribbon Context Menu Button is part of the Form, and it's Enabled state gets Managed by the "FormIsLoaded" Property of the View Model.
            // When the Data Entry Form is loaded, it Occurs via some unknown Workflow. When you click on the "Quick Menu Item" for Group Economics from the Main Project Explorer, it will Open the "Group Economics" Form and unlock the Context Menu, but the "Editor Form" will not be Loaded yet.
            // Within a few milliseconds, the "Editor Form", will Load and Override the Value of the "FormIsLoaded" property to False once again, because it will Initialize with it's default values.
            // In order to fix this issue, we must apply these lines of code when the Group Economics "Form" is Loaded into the Parent Control.
            GroupEconomicsViewModel.Instance.FormIsLoaded = true;

            var grid = parent.Content as Grid;
            if (grid == null || grid.Children.Count == 0) return;

            // This runs only when the parent's content is a non-empty Grid.
            UpdateScrollableLayout();
        }

        private void OnGroupEconomicsSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateScrollableLayout();
        }

        private void OnOptionsLayoutSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only height matters here, because the options height feeds the working height and
            // width changes do not.
            if (e.HeightChanged)
            {
                UpdateScrollableLayout();
            }
        }

        private void OnCompileStackIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateScrollableLayout();
        }

        private void UpdateScrollableLayout()
        {
            var optionsHeight = this.OptionsLayout.ActualHeight;
            var buttonsHeight = this.ButtonRow.ActualHeight;
            // MinHeight is used because the star-sized row has no fixed height of its own.
            var caseGridHeight = this.DataGridRow.MinHeight;

            var workingHeight = optionsHeight + buttonsHeight + caseGridHeight;

            // Enter scroll mode only when the viewport is shorter than the options height plus
            // button row height plus the grid row's minimum, e.g. 200 + 40 + 150 = 390.
            if (OverrideScroller.ActualHeight < workingHeight)
            {
                // Checking the current state first means a pass that changes nothing writes no
                // properties, so the size events these writes raise do not loop forever.
                if (OverrideScroller.VerticalScrollBarVisibility != ScrollBarVisibility.Auto ||
                    double.IsNaN(MainGrid.Height) || Utils.NumberNotEquals(MainGrid.Height, workingHeight, 1e-12))
                {
                    OverrideScroller.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    // Pinning MainGrid to the working height makes the ScrollViewer's extent
                    // taller than its viewport, so the vertical scrollbar can appear.
                    MainGrid.Height = workingHeight;
                }
            }
            else
            {
                if (OverrideScroller.VerticalScrollBarVisibility != ScrollBarVisibility.Disabled ||
                    !double.IsNaN(MainGrid.Height))
                {
                    OverrideScroller.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    // NaN restores auto sizing, so the grid stretches to fill the viewer again
                    // once there is room.
                    MainGrid.Height = double.NaN;
                }
            }

            // Width follows the same rule as height, with MainGrid.MinWidth as the threshold; a
            // MinWidth of 0 never triggers horizontal scrolling.
            if (OverrideScroller.ActualWidth < MainGrid.MinWidth)
            {
                if (OverrideScroller.HorizontalScrollBarVisibility != ScrollBarVisibility.Auto ||
                    double.IsNaN(MainGrid.Width) || Utils.NumberNotEquals(MainGrid.Width, MainGrid.MinWidth, 1e-12))
                {
                    OverrideScroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    MainGrid.Width = MainGrid.MinWidth;
                }
            }
            else
            {
                if (OverrideScroller.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled ||
                    !double.IsNaN(MainGrid.Width))
                {
                    OverrideScroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    MainGrid.Width = double.NaN;
                }
            }
        }

        private void GroupEconomics_Unloaded(object sender, RoutedEventArgs e)
        {
            // This clears the flag set on load.
            GroupEconomicsViewModel.Instance.FormIsLoaded = false;
        }
    }
}
