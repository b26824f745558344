/*
 * Code-behind for the X axis limits panel. It binds the shared XAxisLimitsViewModel singleton,
 * moves focus forward on load, and rearranges its header layout as the width changes.
 */
using System.Windows;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Controls;
using PRIVARA.ViewModels;
using Infragistics.Windows.Cells;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Editors.Events;
using System.Windows.Controls;
using PRIVARA.EventManager;
using PRIVARA.Resources;

namespace PRIVARA.Graphics
{
  public partial class UcXAxisLimits
  {
    public UcXAxisLimits()
    {
      InitializeComponent();
      // Bind the Axis Limits ViewModel as DataContext
      DataContext = XAxisLimitsViewModel.Instance;
    }

    /// <summary>
    /// Clearing DataContext detaches the view from the singleton view model, which outlives this
    /// control.
    /// </summary>
    public void Dispose()
    {
      DataContext = null;
    }

    private void OnXAxisLimitsLoaded(object sender, RoutedEventArgs e)
    {
      MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
    }

    private void OnXAxisLimitsSizeChanged(object sender, SizeChangedEventArgs e)
    {
      // Below 752 pixels wide, the ribbon buttons drop to a second header row spanning both
      // columns, and the header doubles from 28 to 56 pixels to hold them.
      if (ActualWidth < 752)
      {
        HeaderPanel.Height = 56;
        Grid.SetRow(RibbonButtonsPanel, 1);
        Grid.SetColumn(RibbonButtonsPanel, 0);
        Grid.SetColumnSpan(RibbonButtonsPanel, 2);
      }
      else
      {
        HeaderPanel.Height = 28;
        Grid.SetRow(RibbonButtonsPanel, 0);
        Grid.SetColumn(RibbonButtonsPanel, 1);
        Grid.SetColumnSpan(RibbonButtonsPanel, 1);
      }
    }

    private void XAxisLimitsTextBoxChanged(object sender, TextChangedEventArgs e)
    {
    }
  }
}
