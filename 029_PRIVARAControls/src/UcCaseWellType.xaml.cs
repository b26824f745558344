/*
 * Binds a well-type form control to the shared current case and, on each case change, moves its
 * combo box to the entry matching the case's selected well type, then reruns the incremental-lock
 * check. The constructor registers that handler under "Case_Changed" and runs the lock check once;
 * Dispose clears the binding and releases the event object.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
	/// <summary>
	/// Default style for a forecast run - $CaseWellType identifier autofilled	              //$CaseWellType01
	/// </summary>
	public partial class UcCaseWellType : FormBuilderClass
	{
		#region Member Variables
		private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
		private localEventCl _lclEvent;
		#endregion //Member Variables
		#region Construction and Destruction
		public UcCaseWellType()
		{
			InitializeComponent();
			if (DesignerProperties.GetIsInDesignMode(this))
			{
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
			if (CurrentCaseCl.Instance.WellTypeList.WorkList.Any())
			{
				int ndx = -1;	//set to -1 as next operation in UC is to increment
				foreach (CorpWellTypeCl item in CurrentCaseCl.Instance.WellTypeList.WorkList)
				{
					//Increment
					ndx++;
					// Positions count from 0 in WorkList order: for ids 5, 7, 9 with 7 selected,
					// ndx reaches 1 and the combo selects index 1; with no selection or no match
					// the combo's index is left unchanged.
					if (CurrentCaseCl.Instance.SelectedWellType != null && item.CorpWellTypeId == CurrentCaseCl.Instance.SelectedWellType.CorpWellTypeId)
					{
						WellTypeCombo.SelectedIndex = ndx;	//Get index of selected value
						break;
					}
				}
			}

			CheckForIncrementalDisable();

			return false;
		}

		private void CheckForIncrementalDisable()
		{
			// A true GenInfoIsIncremental locks the control, and the tooltip below gives the
			// reason.
			IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.GenInfoIsIncremental;
			ClearValue(ToolTipProperty);
			if(!IsEnabled)
			{
				ToolTip = "General info data is linked to the incremental base case.";
				SetValue(ToolTipService.ShowOnDisabledProperty, true);
			}
		}
		#endregion	//Event Handlers
	}
}
