/*
 * Shows case data from the shared CurrentCaseCl instance and disables itself while the current
 * case's general info is incremental. The constructor registers OnCaseChanging under
 * "Case_Changed" and runs the same check once, so the state is right at creation and after every
 * case change. Dispose drops the data context and the event registration.
 */
using System;
using Caliburn.Micro;
using System.Windows;
using PRIVARA.ViewModels;
using PRIVARA.EventManager;
using System.ComponentModel;
using System.Windows.Controls;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.Controls
{
    public partial class UcCaseGasGatherer : FormBuilderClass
    {
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        private localEventCl _lclEvent;

        public UcCaseGasGatherer()
        {
            InitializeComponent();
            // In the designer, stops after InitializeComponent so no case data or event hookup is
            // touched.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            _lclEvent = new localEventCl();
            _onCaseChanging = OnCaseChanging;
            _lclEvent.addEventItem("Case_Changed", _onCaseChanging);
            this.DataContext = CurrentCaseCl.Instance;
            CheckForIncrementalDisable();
        }
        public override void Dispose()
        {
            DataContext = null;
            _lclEvent?.Dispose();
            _onCaseChanging = null;
            _lclEvent = null;
        }
        private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
        {
            CheckForIncrementalDisable();
            return false;
        }
        private void CheckForIncrementalDisable()
        {
            IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.GenInfoIsIncremental;
            // Cleared before the early return, so a control that becomes enabled again loses the
            // tooltip from its disabled state.
            ClearValue(ToolTipProperty);
            if (IsEnabled) return;
            ToolTip = "General info data is linked to the incremental base case.";
            // WPF does not show tooltips on disabled elements unless ShowOnDisabled is set.
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }
    }
}
