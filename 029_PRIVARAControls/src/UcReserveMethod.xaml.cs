using System;
using System.Windows;
using System.ComponentModel;
using PRIVARA.EventManager;
using PRIVARA.Constants;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.Tables.CurrentCase;
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcReserveMethod.xaml
    /// </summary>
    public partial class UcReserveMethod : FormBuilderClass
    {
        private readonly Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        public localEventCl LclEvent;

        public UcReserveMethod()
        {
            InitializeComponent();

            // The designer has no current case or event manager, so nothing past this point may
            // run there.
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }

            LclEvent = new localEventCl();

            // The delegate is kept in a field so the same instance stays registered for the
            // control's lifetime.
            _onCaseChanging = OnCaseChanging;//handle add/del Current case change events (must remove in Dispose) - can be combined for all rules
            LclEvent.addEventItem(@"Case_Changed", _onCaseChanging);

            this.DataContext = CurrentCaseCl.Instance;

            CheckForIncrementalDisable();
        }



        /// <summary>
        /// When the current case changes, re-evaluate whether this control must be disabled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        /// <returns></returns>
        private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
        {
            CheckForIncrementalDisable();

            return false;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~UcReserveMethod()
        {
            // Releasing the subscription here runs only when the finalizer runs, so the control
            // keeps receiving case changes until then.
            if (LclEvent != null) { LclEvent.Dispose(); }
        }

        #region "Help Support for this form..."



        /// <summary>
        /// Disables this control when the general info of the current case is incremental
        /// (linked to the incremental base case) and shows a tooltip on the disabled control.
        /// </summary>
        private void CheckForIncrementalDisable()
        {
            // This control follows the general info flag, not the eco options flag.
            IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.GenInfoIsIncremental;

            // Cleared first so a tooltip from an earlier disabled state does not stay once the
            // case is no longer incremental.
            ClearValue(ToolTipProperty);
            if (IsEnabled == true) { return; } //means this control should do nothing if not disabled

            ToolTip = @"General info data is linked to the incremental base case.";
            // Disabled WPF elements show no tooltip unless ShowOnDisabled is set, so without this
            // the explanation would never appear.
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }

        #endregion

    }
}
