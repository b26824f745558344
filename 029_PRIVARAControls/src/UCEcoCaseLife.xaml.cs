/*
 * Code-behind for an eco options control that is bound to the shared current case. Outside the
 * designer, the constructor registers the control with the incremental lock for eco options. It
 * then binds the control to CurrentCaseCl.Instance and sets the enabled state once from the
 * current case.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PhdEventArgs = PRIVARA.EventManager.PhdEventArgs<string>;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.Controls
{
    public partial class UcEcoCaseLife : FormBuilderClass
    {
        private localEventCl _lclEvent;

        public UcEcoCaseLife()
        {
            InitializeComponent();
            // In design mode only the XAML is loaded, and none of the locking, binding or state
            // checks run.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            IncrementalLock.SetLockType(this, StaticIncrementalPropertyEnum.EcoOptions);
            DataContext = CurrentCaseCl.Instance;
            CheckForIncrementalDisable();
        }

        #region // Disposal

        public override void Dispose()
        {
            DataContext = null;
            if (_lclEvent != null)
            {
                _lclEvent.Dispose();
                _lclEvent = null;
            }
        }

        #endregion

        #region // Event Handlers

        private bool OnCaseChanging(object sender, PhdEventArgs ea)
        {
            CheckForIncrementalDisable();
            return false;
        }

        #endregion

        #region // Helpers

        private void CheckForIncrementalDisable()
        {
            // The control is disabled while eco options follow the incremental base case.
            // ClearValue runs first so that a control that becomes enabled drops the earlier
            // tooltip: a true flag gives a disabled control with a tooltip, and a later call with
            // false clears the tooltip and returns.
            IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.EcoOptionsIsIncremental;
            ClearValue(ToolTipProperty);
            if (IsEnabled) return;
            ToolTip = "Eco Options are linked to the incremental base case.";
            // WPF shows no tooltip on a disabled element unless ShowOnDisabled is set, and the
            // control is always disabled when this line runs.
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }
        #endregion
    }
}
