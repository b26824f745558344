/*
 * Code-behind for the reference-line editor. It binds to the shared ReferenceLineViewModel
 * instance and moves indicator elements between two grid layouts depending on the control's width.
 * It also tracks loaded popup controls so Dispose can detach them from the dialog window.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Controls.Custom_Controls;

namespace PRIVARA.Graphics {
  /// <summary>
  /// Interaction logic for UcReferenceLineEditor.xaml
  /// </summary>
  public partial class UcReferenceLineEditor : UserControl {
    #region Private
    private readonly List<FrameworkElement> _indicators;
    private readonly List<FrameworkElement> _popupControls;
    #endregion

    #region Public Constructors
    public UcReferenceLineEditor() {
      // Three fixed slots, each possibly null. RepositionIndicator skips empty slots.
      _indicators = new List<FrameworkElement>(3)
        {
            null, null, null
        };
      _popupControls = new List<FrameworkElement>();
      InitializeComponent();

      ViewModel = ReferenceLineViewModel.Instance;
    }

    /// <summary>
    /// Detaches every tracked popup, then drops the DataContext. The view model is a shared
    /// singleton, so it outlives this control.
    /// </summary>
    public void Dispose() {
      if(_indicators != null) {
        _indicators.Clear();
      }
      if(_popupControls != null) {
        foreach(FrameworkElement fe in _popupControls) {
          DialogWindow.DetachPopupControl(fe);
        }
        _popupControls.Clear();
      }

      DataContext = null;
    }
    #endregion

    #region Public Properties
    public ReferenceLineViewModel ViewModel {
      get { return DataContext as ReferenceLineViewModel; }
      set { DataContext = value; }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Re-runs layout for every indicator slot on each size change.
    /// </summary>
    private void OnReferenceLineEditorSizeChanged(object sender, SizeChangedEventArgs e) {
      foreach(FrameworkElement indicator in _indicators) {
        RepositionIndicator(indicator);
      }
    }

    private void RepositionIndicator(FrameworkElement indicator) {
      if(indicator == null) {
        return;
      }

      // Below 680 pixels wide, the indicator moves to row 1 under the controls. Otherwise it sits
      // in row 0, column 6. Checking the current row first means repeated size events in the same
      // range change nothing.
      if(ActualWidth < 680) {
        if(Grid.GetRow(indicator) != 1) {
          Grid.SetRow(indicator, 1);
          Grid.SetColumn(indicator, 1);
          Grid.SetColumnSpan(indicator, 4);
          indicator.Margin = new Thickness(2, 8, 0, 0);
        }
      }
      else {
        if(Grid.GetRow(indicator) != 0) {
          Grid.SetRow(indicator, 0);
          Grid.SetColumn(indicator, 6);
          Grid.SetColumnSpan(indicator, 1);
          indicator.Margin = new Thickness(18, 0, 0, 0);
        }
      }
    }

    /// <summary>
    /// The Contains check stops a control whose Loaded event fires again from being added twice.
    /// </summary>
    private void OnPopupControlLoaded(object sender, RoutedEventArgs e) {
      if(sender is FrameworkElement && !_popupControls.Contains(sender)) {
        _popupControls.Add((FrameworkElement)sender);
      }
    }
    #endregion
  }
}
