/*
 * Displays the current case through the shared CurrentCaseCl instance and disables itself while
 * general info is incremental. The constructor registers OnCaseChanging for "Case_Changed" and
 * runs the check once, so the enabled state is correct from construction onward. Dispose clears
 * the data context and releases the registration.
 */
using System;
using Caliburn.Micro;
using PRIVARA.ViewModels;
using PRIVARA.EventManager;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.Controls
{
    public partial class UcCaseConventionList : FormBuilderClass
    {
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        private localEventCl _lclEvent;

        public UcCaseConventionList()
        {
            InitializeComponent();
            // In design mode the control is left unbound and no event is registered.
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
            IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.GenInfoIsIncremental ;
            // Cleared first so an enabled control never shows the disabled-state tooltip.
            ClearValue(ToolTipProperty);
            if (IsEnabled) return;
            ToolTip = "General info data is linked to the incremental base case.";
            // Needed for the tooltip to appear while the control is disabled.
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }
    }
}
