/*
 * Binds the panel to CurrentCaseCl.Instance and disables it, with an explanatory tooltip, while
 * the current case's general info is incremental. It reruns that check on each "Case_Changed"
 * event from its localEventCl, and Dispose clears the binding source and the subscription.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;

using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels;
using PRIVARA.EventManager;

namespace PRIVARA.Controls
{
	public partial class ucCaseDepth : FormBuilderClass
	{
		#region local variables

        /// <summary>
        /// Kept in a field so the delegate handed to addEventItem stays referenced by this control
        /// until Dispose releases it.
        /// </summary>
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        private localEventCl _lclEvent;

        #endregion local variables

        #region constructor
		public ucCaseDepth() : base()
		{
            InitializeComponent();

            // this line required to prevent designer crash on this control
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            _lclEvent = new localEventCl();
            _onCaseChanging = OnCaseChanging;
            _lclEvent.addEventItem("Case_Changed", _onCaseChanging);

            DataContext = CurrentCaseCl.Instance;

            // Sets the initial state, since the handler only runs on later case changes.
            CheckForIncrementalDisable();
		}

        public override void Dispose()
        {
            DataContext = null;
            // _lclEvent is null when the instance was built in design mode, because the
            // constructor returns before creating it.
            if (_lclEvent != null) _lclEvent.Dispose();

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
            // Cleared first so a tooltip set while disabled does not remain once the panel is
            // enabled again.
            this.ClearValue(ToolTipProperty);
            if (IsEnabled)
                return;

            ToolTip = "General info data is linked to the incremental base case.";
            // WPF hides the tooltips of disabled elements by default, so this lets the explanation
            // show on the locked panel.
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }

        #endregion Private Methods
    }
}
