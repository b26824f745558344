/*
 * Code-behind for the case-name control, bound to the current case. It is enabled only while the
 * case's general info is not incremental. The check runs once at construction and again on each
 * "Case_Changed" local event. When the control is disabled, a tooltip explains the link and is set
 * to show even though the control is disabled.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;
using PRIVARA.ViewModels;
using PRIVARA.EventManager;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for ucCaseName.xaml
    /// </summary>
    public partial class ucCaseName
    {
#region "Private Members"

        private Func<Object, PhdEventArgs<String>, Boolean> _onCaseChanging;
        private localEventCl _lclEvent;

#endregion //End of Private Members

#region "Constructors"

        public ucCaseName()
        {
            InitializeComponent();
            // In the designer no subscription is made, so Dispose finds nothing to release.
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }

            _lclEvent = new localEventCl();
            _onCaseChanging = OnCaseChanging;
            _lclEvent.addEventItem("Case_Changed", _onCaseChanging);
            DataContext = CurrentCaseCl.Instance;
            CheckForIncrementalDisable();
        }

#endregion //End of Constructors

#region "Public Methdos"

        public override void Dispose()
        {
            DataContext = null;
			_lclEvent?.Dispose();
			_onCaseChanging = null;
            _lclEvent = null;
        }

        private Boolean OnCaseChanging(object sender, PhdEventArgs<string> ea)
        {
            CheckForIncrementalDisable();
            return false;
        }

        private void CheckForIncrementalDisable()
        {
            IsEnabled = PRIVARA.PhdSql.Tables.CurrentCase.CurrentCaseClass.CurrentCaseClassInstance.GenInfoIsIncremental == false;
            // Clearing first removes a tooltip left from an earlier disabled state when the
            // control becomes enabled again.
            ClearValue(ToolTipProperty);
            if (IsEnabled) { return; }
            ToolTip = "General info data is linked to the incremental base case.";
            // Disabled controls show no tooltip unless ShowOnDisabled is set.
            SetValue(System.Windows.Controls.ToolTipService.ShowOnDisabledProperty, true);
        }

#endregion //End of Public Methdos    
    }
}
