/*
 * Code-behind for the Y axis limits panel, bound to the YAxisAttributesViewModel singleton. A
 * dependency property tracks the view model's selected axis type, and each change switches the
 * product grid between its log and linear min/max columns. The header layout is rearranged on
 * resize and when the daily volumes combo appears or disappears, with a width threshold that
 * depends on that combo.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PRIVARA.Controls;
using PRIVARA.Controls.Custom_Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DragDrop.Events;
using Infragistics.Windows.DragDrop;

namespace PRIVARA.Graphics
{
  /// <summary>
  /// Interaction logic for UcYAxisLimits.xaml
  /// </summary>
  public partial class UcYAxisLimits
  {
    /// <summary>
    /// Defaults to None, which UpdateAxisTypeLayout treats like linear. The change callback is what
    /// keeps the grid columns in step with the selection.
    /// </summary>
    public static readonly DependencyProperty AxisTypeProperty = DependencyProperty.Register("AxisType", typeof(AxisTypeEnum), typeof(UcYAxisLimits), new PropertyMetadata(AxisTypeEnum.None, OnAxisTypeChanged));

    public UcYAxisLimits()
    {
      // Setting DataContext before InitializeComponent means the elements built there inherit the
      // view model from the start.
      ViewModel = YAxisAttributesViewModel.Instance;
      InitializeComponent();

      // Binding AxisType to the singleton's YAxisTypeListSelectedValue makes each selection change
      // run OnAxisTypeChanged.
      var binding = new Binding("YAxisTypeListSelectedValue") { Source = YAxisAttributesViewModel.Instance };
      BindingOperations.SetBinding(this, AxisTypeProperty, binding);
    }

    public YAxisAttributesViewModel ViewModel
    {
      get { return DataContext as YAxisAttributesViewModel; }
      set { DataContext = value; }
    }

    public AxisTypeEnum AxisType
    {
      get { return (AxisTypeEnum)GetValue(AxisTypeProperty); }
      set { SetValue(AxisTypeProperty, value); }
    }

    private static void OnAxisTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var control = d as UcYAxisLimits;
      if (control == null) return;
      control.UpdateAxisTypeLayout();
    }

    private void UpdateAxisTypeLayout()
    {
      // If the grid's field layout does not exist yet, nothing happens, and the columns are not
      // set until the next axis-type change.
      if (ProductsListDataGrid.DefaultFieldLayout == null) return;
      // Only Log shows the log columns. Every other axis type, None included, shows the linear
      // pair.
      if (AxisType == AxisTypeEnum.Log)
      {
        ProductsListDataGrid.DefaultFieldLayout.Fields["SelectedMinLogValue"].Visibility = Visibility.Visible;
        ProductsListDataGrid.DefaultFieldLayout.Fields["SelectedMaxLogValue"].Visibility = Visibility.Visible;
        ProductsListDataGrid.DefaultFieldLayout.Fields["SelectedMinLinearValue"].Visibility = Visibility.Collapsed;
        ProductsListDataGrid.DefaultFieldLayout.Fields["SelectedMaxLinearValue"].Visibility = Visibility.Collapsed;
      }
      else
      {
        ProductsListDataGrid.DefaultFieldLayout.Fields["SelectedMinLogValue"].Visibility = Visibility.Collapsed;
        ProductsListDataGrid.DefaultFieldLayout.Fields["SelectedMaxLogValue"].Visibility = Visibility.Collapsed;
        ProductsListDataGrid.DefaultFieldLayout.Fields["SelectedMinLinearValue"].Visibility = Visibility.Visible;
        ProductsListDataGrid.DefaultFieldLayout.Fields["SelectedMaxLinearValue"].Visibility = Visibility.Visible;
      }
    }

    public void Dispose()
    {
      DataContext = null;
      // Besides detaching from the singleton, this removes the custom cell presenter styles that
      // DialogWindow attached to the grid.
      DialogWindow.RemoveCustomCellValuePresenterStyles(ProductsListDataGrid);
    }

    private void OnYAxisLimitsSizeChanged(object sender, SizeChangedEventArgs e)
    {
      OptimizeView();
    }

    private void OnDailyVolumesVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      OptimizeView();
    }

    private void OptimizeView()
    {
      // The daily volumes combo widens the header, so wrapping starts at 952 instead of 752. For
      // example, at 800 pixels with the combo visible, the buttons and the rescale button move to
      // row 1.
      double minWidth = ViewModel != null && ViewModel.DailyVolumesComboIsVisible ? 952 : 752;
      if (ActualWidth < minWidth)
      {
        HeaderPanel.Height = 56;
        Grid.SetRow(RibbonButtonsPanel, 1);
        Grid.SetColumn(RibbonButtonsPanel, 0);
        Grid.SetColumnSpan(RibbonButtonsPanel, 2);
        Grid.SetRow(RescaleButton, 1);
      }
      else
      {
        HeaderPanel.Height = 28;
        Grid.SetRow(RibbonButtonsPanel, 0);
        Grid.SetColumn(RibbonButtonsPanel, 1);
        Grid.SetColumnSpan(RibbonButtonsPanel, 1);
        Grid.SetRow(RescaleButton, 0);
      }
    }
  }
}
