using System;
using System.Windows;
using System.ComponentModel;
using PRIVARA.EventManager;
using PRIVARA.Constants;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Resources;
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcEcoLimit.xaml
    /// </summary>
    public partial class UcEcoLimit : FormBuilderClass
    {
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        private localEventCl _lclEvent;
        public UcEcoLimit()
        {
            InitializeComponent();

            // The designer has no current case or event manager, so nothing past this point may
            // run there.
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }

            _lclEvent = new localEventCl();

            // The delegate is kept in a field so the same instance can be handed to the event item
            // and released in Dispose.
            _onCaseChanging = OnCaseChanging;//handle add/del Current case change events (must remove in Dispose) - can be combined for all rules
            _lclEvent.addEventItem(@"Case_Changed", _onCaseChanging);

            this.DataContext = CurrentCaseCl.Instance;

            // Sets the initial enabled state; later changes arrive only through the case change
            // event.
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

            // Always returns false after re-checking the disabled state.
            return false;
        }



        /// <summary>
        /// Releases the data context and the case change event subscription.
        /// </summary>
        public override void Dispose()
        {
            // Drops the binding to the shared current case so it no longer refers to this control.
            this.DataContext = null;
            // Disposing the event container releases the case change subscription; skipped when
            // the design-mode return left it null.
            if (_lclEvent != null) { _lclEvent.Dispose(); }
            _onCaseChanging = null;
            _lclEvent = null;
        }



        #region "Help Support for this form..."



        /// <summary>
        /// Disables this control when the eco options of the current case are incremental
        /// (linked to the incremental base case) and shows a tooltip on the disabled control.
        /// </summary>
        private void CheckForIncrementalDisable()
        {
            IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.EcoOptionsIsIncremental;

            // Cleared first so a tooltip from an earlier disabled state does not stay once the
            // case is no longer incremental.
            ClearValue(ToolTipProperty);
            if (IsEnabled == true) { return; } //means this control should do nothing if not disabled

            ToolTip = @"Eco Options are linked to the incremental base case.";
            // Disabled WPF elements show no tooltip unless ShowOnDisabled is set, so without this
            // the explanation would never appear.
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }

        #endregion


    }
}
