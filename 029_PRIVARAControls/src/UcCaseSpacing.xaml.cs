/*
 * Binds a form control to the shared current case and locks it while the case's general info is
 * incremental. The constructor registers OnCaseChanging under "Case_Changed" and runs the lock
 * check once, so every later case change repeats that check; Dispose clears the binding and
 * releases the event object.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
	/// <summary>
	/// Default style for a forecast run - $CaseSpacing identifier autofilled                 //$CaseSpacing01
	/// </summary>
	public partial class UcCaseSpacing : FormBuilderClass
	{
		#region Member Variables
		private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
		private localEventCl _lclEvent;
		#endregion //Member Variables
		#region Construction and Destruction
		public UcCaseSpacing()
		{
			InitializeComponent();

			if (DesignerProperties.GetIsInDesignMode(this))
			{
				// Designer instances get no event object, so _lclEvent is null and Dispose relies
				// on the null-conditional call.
				return;
			}

			_lclEvent = new localEventCl();
			_onCaseChanging = OnCaseChanging;
			_lclEvent.addEventItem("Case_Changed", _onCaseChanging);
			DataContext = CurrentCaseCl.Instance;
			CheckForIncrementalDisable();
		}

		public override void Dispose()
		{
			DataContext = null;
			_lclEvent?.Dispose();
			_onCaseChanging = null;
			_lclEvent = null;
		}
		#endregion //Construction and Destruction
		#region Event Handlers

		private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
		{
            CheckForIncrementalDisable();

            return false;
		}

        private void CheckForIncrementalDisable()
        {
            IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.GenInfoIsIncremental;
            // Removing the tooltip first means an enabled control carries no stale explanation
            // from a previous disabled state.
            ClearValue(ToolTipProperty);
            if (!IsEnabled)
            {
                ToolTip = "General info data is linked to the incremental base case.";
                SetValue(ToolTipService.ShowOnDisabledProperty, true);
            }
        }
        #endregion	//Event Handlers
	}
}
