/*
 * Code-behind for an eco options control tied to the current case singleton. After the XAML loads,
 * and only at run time, it joins the eco options incremental lock, takes CurrentCaseCl.Instance as
 * its DataContext and sets its enabled state.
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
    public partial class UcEcoCaseMultiplier : FormBuilderClass
    {
        private localEventCl _lclEvent;

        public UcEcoCaseMultiplier()
        {
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            IncrementalLock.SetLockType(this, StaticIncrementalPropertyEnum.EcoOptions);
            DataContext = CurrentCaseCl.Instance;
            CheckForIncrementalDisable();
        }

        #region Disposal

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

        #region Helpers

        private void CheckForIncrementalDisable()
        {
            // A true EcoOptionsIsIncremental disables the whole control, and its child fields with
            // it. The tooltip is cleared before the early return so that an enabled control keeps
            // none.
            IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.EcoOptionsIsIncremental;
            ClearValue(ToolTipProperty);
            if (IsEnabled) return;
            ToolTip = "Eco Options are linked to the incremental base case.";
            // Without ShowOnDisabled the explanation would never appear, because the control is
            // disabled at this point.
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }

        #endregion
    }
}
