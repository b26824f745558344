#region Using Directives

using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using PRIVARA.Common;
using PRIVARA.Common.Events;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.Resources;
using PRIVARA.ViewModels;

#endregion

namespace PRIVARA.Controls
{
	#region UcAvailableFormulasEditor Class

	/// <summary>	UcAvailableFormulasEditor class. </summary>
	[SuppressMessage("Maintainability", "CA1506:AvoidExcessiveClassCoupling",
			Justification = "")]
	public partial class UcAvailableFormulasEditor : ISearchableFormComponent
	{
		#region Fields

		/// <summary> The on stat var added. </summary>
		private Func<object, PhdEventArgs<string>, bool> _onStatVarAdded;

		/// <summary> The local event. </summary>
		private localEventCl _lclEvent;

		#endregion

		#region Construction and Destruction

		/// <summary>	Initializes a new instance of the <see cref="UcAvailableFormulasEditor"/> class. </summary>
		public UcAvailableFormulasEditor()
		{
			InitializeComponent();
			// In the designer the view model and event registration are skipped, so the control
			// can render without a running case.
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}

			DataContext = FiscalModelsClassViewModel.Instance;
			_lclEvent = new localEventCl();
			_onStatVarAdded = OnStatVarAdded;
			// The handler is kept in a field so that Dispose can unregister the same delegate
			// instance it registered here.
			_lclEvent.addEventItem(EventList.CashTemplates.Added, _onStatVarAdded);
		}

		/// <summary> Releases unmanaged and - optionally - managed resources. </summary>
		public void Dispose()
		{
			// The data context is released before the event handler is removed, so no binding
			// refreshes against the view model during teardown.
			DataContext = null;

			if (_lclEvent != null)
			{
				_lclEvent.removeEventHandler(_onStatVarAdded);
				_lclEvent.Dispose();
				_lclEvent = null;
				_onStatVarAdded = null;
			}

			DialogWindow.DetachBehaviors(AllFormulasGrid);
			DialogWindow.RemoveCustomCellValuePresenterStyles(AllFormulasGrid);
		}

		#endregion

		#region ISearchableFormComponent methods

		/// <summary>	Calls when this form is deactivated. </summary>
		public void OnFormDeactivated()
		{
			// Any pending edit is discarded when the form loses activation, so a half-typed value
			// is never committed by a later focus change.
			AllFormulasGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndDiscardChanges);
		}

		/// <summary>	Searchs the active grid for the specified record. </summary>
		/// <returns>	<c>true</c> if records matching the serach criteria are found in the active grid. </returns>
		public bool ActivateSearch()
		{
			return SearchBox.ActivateSearch();
		}

		#endregion

		#region Methods

		/// <summary>	Event handler. Called by AllFormulasGrid for edit mode ended events. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">		Event information. </param>
		private void GrdAvailProdListEditModeEnded(object sender, EditModeEndedEventArgs e)
		{
			// Cancelled edits are ignored; only accepted changes are pushed to the view model.
			if (!e.ChangesAccepted)
			{
				return;
			}

			if (e.Cell.Record.DataItem != null)
			{
				FiscalModelsClassViewModel.Instance.UpdateProduct(e.Cell.Record.DataItem);
			}
		}

		/// <summary>	Executed when the Stat Var is Added to create a Multi-Segment. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="ea">		Event information. </param>
		private bool OnStatVarAdded(object sender, PhdEventArgs<string> ea)
		{
			// A new entry is not selected while the user is editing a cell, so the current edit is
			// not interrupted.
			if (!(ea.Data is CorpProductCl) ||
				(AllFormulasGrid.ActiveCell != null && AllFormulasGrid.ActiveCell.IsInEditMode))
			{
				return false;
			}

			AllFormulasGrid.Focus();
			// The record may not exist yet, for example when the item is not among the grid's data
			// items; in that case nothing is selected.
			DataRecord rec = AllFormulasGrid.GetRecordFromDataItem(ea.Data, true);
			if (rec == null)
			{
				return false;
			}

			AllFormulasGrid.ActiveRecord = rec;
			// The Label cell is made active so that the edit mode started below opens on the
			// entry's name.
			AllFormulasGrid.ActiveCell = rec.Cells["Label"];

			//Scroll the item into View. Without this we wont be able to tell the user where we pasted the new MultiSegment
			AllFormulasGrid.BringDataItemIntoView(ea.Data, bringOnTop: true);

			AllFormulasGrid.ExecuteCommand(DataPresenterCommands.StartEditMode);

			// This always returns false, including after a successful selection.
			return false;
		}

		#endregion
	}

	#endregion
}
