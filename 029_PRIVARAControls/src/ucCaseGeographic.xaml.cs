/*
 * Binds the panel to CurrentCaseCl.Instance and gives its on-shore and off-shore radio buttons
 * group names unique to this instance. It disables the panel, with an explanatory tooltip, while
 * the current case's general info is incremental. A "Case_Changed" subscription reruns that check,
 * and Dispose releases the binding source and the subscription.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;

using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
	public partial class ucCaseGeographic : FormBuilderClass
	{
		#region local variables
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        private localEventCl _lclEvent;
		#endregion local variables

		#region constructor
		public ucCaseGeographic() : base()
		{
            InitializeComponent();
            // The radios' groups are this panel's own: a group name spans the window, so the radios of
            // another open location panel would uncheck (and write) these.
            string group = Guid.NewGuid().ToString("N");
            // Appending keeps any group name set in markup as a prefix, e.g. "X" becomes "X"
            // followed by 32 hex digits, and both radios get the same suffix so they still exclude
            // each other.
            CaseOnShoreRB.GroupName += group;
            CaseOffShoreRB.GroupName += group;

            // this line required to prevent designer crash on this control
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            _lclEvent = new localEventCl();
            _onCaseChanging = OnCaseChanging;
            _lclEvent.addEventItem("Case_Changed", _onCaseChanging);

            DataContext = CurrentCaseCl.Instance;

            CheckForIncrementalDisable();
		}

        public override void Dispose()
        {
            DataContext = null;
            // The null-conditional covers an instance built in design mode, where the constructor
            // returns before creating _lclEvent.
            _lclEvent?.Dispose();

            _onCaseChanging = null;
            _lclEvent = null;
        }
        #endregion constructor



        #region Private Methods
        private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
        {
            CheckForIncrementalDisable();
            return false;
        }

        private void CheckForIncrementalDisable()
        {
            IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.GenInfoIsIncremental;
            // Cleared before the early return so a tooltip from an earlier disabled state does not
            // remain once the panel is enabled.
            this.ClearValue(ToolTipProperty);
            if (IsEnabled) 
                return;

            ToolTip = "General Info is linked to the incremental base case.";
            // Needed because WPF does not show tooltips on disabled elements by default.
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }

        #endregion Private Methods
    }
}
