/*
 * Multiplier panel bound to the current case that disables itself, with an explanatory tooltip,
 * while general info is marked incremental. It registers a handler for "Case_Changed" through a
 * local event object and repeats the check on each notification. Dispose clears the binding and
 * disposes that object.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels;
using PRIVARA.EventManager;

namespace PRIVARA.Controls {
  public partial class UcCaseMultiplier : FormBuilderClass {
    public UcCaseMultiplier() {
      
      this.InitializeComponent();
      if (DesignerProperties.GetIsInDesignMode(this))
        return;
      _lclEvent = new localEventCl();
      // The delegate is stored in a field so Dispose can clear it along with the event object.
      _onCaseChanging = OnCaseChanging;
      _lclEvent.addEventItem("Case_Changed", _onCaseChanging);
      this.DataContext = CurrentCaseCl.Instance;
      CheckForIncrementalDisable();
    }
    #region fields
    Func<Object, PhdEventArgs<String>, Boolean> _onCaseChanging;
    localEventCl _lclEvent;
    #endregion
    #region Overrides
    public override void Dispose() {
      DataContext = null;
     if (_lclEvent != null) {
       _lclEvent.Dispose();
     }
      _onCaseChanging = null;
      _lclEvent = null;

    }
    #endregion
    #region EventHandlers
    private Boolean OnCaseChanging(Object sender, PhdEventArgs<String> ea) {
      CheckForIncrementalDisable();
      return false;
    }
    #endregion
    #region Methods
    void CheckForIncrementalDisable() {
      IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.GenInfoIsIncremental;
      // Clears the earlier tooltip first, so the panel shows none once it is enabled again.
      ClearValue(ToolTipProperty);
      if (IsEnabled)
        return;
      ToolTip = "General info data is linked to the incremental base case.";
      // WPF hides tooltips on disabled elements by default, and this lets the explanation appear.
      SetValue(ToolTipService.ShowOnDisabledProperty, true);
    }
    #endregion
    
  }
}
