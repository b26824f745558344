/*
 * Drives the grid editor flyout: a single shared instance that shows cases held by
 * GridEditorDataHelper and lets the user choose a table and up to three ID code options, drop
 * cases in, delete them or open the edit dialog. The selection and case data live in the helper;
 * this class forwards reads and writes to it and raises the change notifications.
 * InitializeViewModel subscribes to scenario, filter and case-list-delete events, then loads the
 * tables and ID code lists. InitializeCommands wires the commands. Kill counts down Initialized
 * and releases the events and the shared instance only when that count reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Flyout;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.ViewModels.GridEditor;

namespace PRIVARA.ViewModels.GridEditor
{
	public class GridEditorViewModel : CaseTableFlyoutViewModel
	{
		#region Singleton

		private static GridEditorViewModel _instance;
		/// <summary>
		/// Built on first access. Kill clears _instance, so the next access creates and initializes
		/// a new view model.
		/// </summary>
		public static GridEditorViewModel Instance => _instance ?? ( _instance = new GridEditorViewModel() );

		#endregion

		#region Helper

		private GridEditorDataHelper DataHelper => GridEditorDataHelper.Instance;

		#endregion

		#region Public Properties

		public ObservableCollection<AvailableTable> AvailableTables => DataHelper.AvailableTables;

		public AvailableTable SelectedTable
		{
			get { return DataHelper.SelectedTable; }
			set
			{
				DataHelper.SelectedTable = value;

				// When the new table hides ID codes, all three selections are reset to the first
				// option, or to null if the option list is empty.
				if ( !DataHelper.SelectedTable.ShowIdCodes )
				{
					SelectedIdCodeOption1 = DataHelper.IdCodeOptions.FirstOrDefault();
					SelectedIdCodeOption2 = DataHelper.IdCodeOptions.FirstOrDefault();
					SelectedIdCodeOption3 = DataHelper.IdCodeOptions.FirstOrDefault();
				}

				OnPropertyChanged( "SelectedTable" );
			}
		}

		public ObservableCollection<IDCodeOptionViewModel> IdCodeOptions => DataHelper.IdCodeOptions;

		public IDCodeOptionViewModel SelectedIdCodeOption1
		{
			get { return DataHelper.SelectedIdCodeOption1; }
			set
			{
				DataHelper.SelectedIdCodeOption1 = value;
				OnPropertyChanged( "SelectedIdCodeOption1" );
				// Choosing an option whose BaseColumnId is -1 resets slots 2 and 3 to the first
				// option. This cascades: if that first option also has BaseColumnId -1, setting
				// slot 2 resets slot 3 again through its own setter.
				if ( value?.BaseColumnId == -1 )
				{
					SelectedIdCodeOption2 = DataHelper.IdCodeOptions.FirstOrDefault();
					SelectedIdCodeOption3 = DataHelper.IdCodeOptions.FirstOrDefault();
				}
			}
		}

		public IDCodeOptionViewModel SelectedIdCodeOption2
		{
			get { return DataHelper.SelectedIdCodeOption2; }
			set
			{
				DataHelper.SelectedIdCodeOption2 = value;
				OnPropertyChanged( "SelectedIdCodeOption2" );
				if ( value?.BaseColumnId == -1 )
				{
					SelectedIdCodeOption3 = DataHelper.IdCodeOptions.FirstOrDefault();
				}
			}
		}

		public IDCodeOptionViewModel SelectedIdCodeOption3
		{
			get { return DataHelper.SelectedIdCodeOption3; }
			set
			{
				DataHelper.SelectedIdCodeOption3 = value;
				OnPropertyChanged( "SelectedIdCodeOption3" );
			}
		}

		public string RecordUpdateStatusMessage
		{
			get
			{
				// If nothing has been reported...
				int updates = 10;
				int errors = 4;

				if ( updates == 0 && errors == 0 )
				{
					return "No changes applied, none failed ...";
				}
				return "Changes applied to " + updates + " Cases " + errors + " Cases failed.";
			}
		}

		/// <summary>
		/// Returns 0 while CaseData is null, so the can-execute checks that compare it with 0 stay
		/// false.
		/// </summary>
		public int CaseCount => CaseData != null ? CaseData.Count : 0;

		#endregion

		#region Private Methods

		private void DeleteCaseExecute( DataRowView caseRowView )
		{
			// Rows that are already detached have left their table, so they are ignored rather
			// than deleted twice.
			if ( caseRowView == null || caseRowView.Row.RowState == DataRowState.Detached ) return;

			DataHelper.DeleteCase( caseRowView );
		}

		private void DeleteCasesExecute( IList<DataRow> caseRows )
		{
			if ( caseRows == null ) return;
			if ( caseRows.Count == 0 ) return;

			DataHelper.DeleteCases( caseRows );
		}

		private void DeleteAllCasesExecute()
		{
			DataHelper.DeleteAllCases();
		}

		private bool DeleteAllCasesCanExecute()
		{
			return CaseData != null && CaseCount > 0;
		}

		private void EditExecute()
		{
			// First check if there are any changes to be saved
			CaseUtilities.Instance.CheckForSave( result =>
			{
				// Yes saves the current case before the dialog opens. Cancel returns from this
				// callback, so no dialog is shown. Any other result opens the dialog without
				// saving.
				switch ( result )
				{
					case PrivaraDialogResults.Yes:
						// Save the current case first
                        CurrentCaseCl.Instance.Save();
						break;
					case PrivaraDialogResults.Cancel:
						// Leave with no change
						return;
					default:
						// Else update...
						break;
				}

				// ... Otherwise, just create and show the dialog.
				var vm = new GridEditorDialogViewModel();
				// Closing the dialog only refreshes the RecordUpdateStatusMessage binding.
				vm.OnDialogClosed = result2 =>
				{
					OnPropertyChanged( "RecordUpdateStatusMessage" );
				};
				DialogService.Instance.Show( vm );
			} );
		}

		private bool EditCanExecute()
		{
			// Do not execute if deletion is in the process...
			if ( DeleteCasesWaitHandle.IsDeleteCasesRunning() ) return false;

			// Editing needs both a selected table and at least one case in the grid.
			return SelectedTable != null && CaseCount > 0;
		}

		private void DropCasesExecute( DropCommandParameterNew parameter )
		{
			bool isSingle = false;
			DataRow singleRow = null;

			if ( parameter == null || parameter.Data == null || parameter.TargetObject == null ) return;

			try
			{
				// Verify it's a list a DataRows...
				List<DataRow> dataRows = null;
				// Data may be one DataRow, one DataRowView, or a sequence whose first item decides
				// the cast for every item. A mixed sequence makes Cast throw, and the catch below
				// handles it.
				if ( parameter.Data is DataRow )
				{
					singleRow = parameter.Data as DataRow;
					isSingle = true;
				}
				else if ( parameter.Data is DataRowView )
				{
					singleRow = (parameter.Data as DataRowView).Row;
					isSingle = true;
				}
				else if ( parameter.Data is IEnumerable<object> )
				{
					List<object> items = ( parameter.Data as IEnumerable<object> ).ToList();
					if ( items.Count == 0 ) return;

					var first = items.First();
					if ( first is DataRow )
					{
						dataRows = items.Cast<DataRow>().ToList();
					}
					else if ( first is DataRowView )
					{
						dataRows = items.Cast<DataRowView>().Select( view => view.Row ).ToList();
					}
				}

				// A sequence whose first item is neither a DataRow nor a DataRowView leaves
				// dataRows null and ends the drop with no change.
				if ( dataRows == null )
				{
					if ( !isSingle ) return;
				}

				// Copy to the DB, our target in this case...
				if ( !isSingle )
				{
					// Several rows go through AddCases, while a single row goes through
					// AddCasesFromBlind. Both paths reload the cases so the view reflects the
					// added rows.
					if ( dataRows.Count > 0 )
					{
						DataHelper.AddCases( dataRows );
						DataHelper.LoadCases();
					}
				}
				else if ( isSingle )
				{
					DataHelper.AddCasesFromBlind( singleRow );
					DataHelper.LoadCases();
				}

				OnPropertyChanged( "CaseData" );
				// IsDirty is set even when the dropped sequence converted to zero rows.
				IsDirty = true;
			}
			catch ( Exception exc )
			{
				// Any failure while converting or adding rows is shown as a warning and logged,
				// and the grid is left as it was.
				DialogService.Instance.ShowMessage( "There was an error adding cases to the editor.", "Error", false, null, null, PrivaraMessageBoxModes.Warning );
				LogCl.Instance.GuiLogError( exc );
			}
		}

		#endregion

		#region Public Methods

		public bool OnFilterChanged( object sender, PhdEventArgs<string> ea )
		{

			/*
			 *  We reset the the case data view everytime
			 *  the filter changes. The item has already
			 *  confirmed a change in the status bar.
			 *  
			 *  Just clear 'em all back out.
			 */
            if ( (int)ea.Data <= 0 ) { return true; }  // no specific filter change
			// A positive filter change clears every case from the editor; the handler returns true
			// in both paths.
			DataHelper.DeleteAllCases();
			return true;
		}

		private bool OnScenarioChanged( object sender, PhdEventArgs<string> ea )
		{
			// Unlike the filter handler, this returns false after clearing all cases.
			DataHelper.DeleteAllCases();
			return false;
		}

		private void OnCaseListDeleted( object sender, PhdEventArgs<string> ea )
		{
			/*
			 *  Get rid of any
			 *  case ids in the
			 *  view model
			 */
			var ids = ea.Data as List<int>;
			// Data must be a non-empty List<int> of case IDs; anything else leaves the grid
			// unchanged.
			if ( ids == null || ids.Count == 0 ) return;

			/*
			 *  Deleted everything
			 *  with the current
			 *  list of ids
			 */
			var view = CaseData;
			if ( view.Count == 0 ) return;

			// The view is copied into an array to take a snapshot before deleting. The rows are
			// then joined on their case column against ids. For example, rows for cases 5, 7 and 9
			// with ids [7, 9, 11] delete the rows for 7 and 9.
			DataRowView[] rowsArray = new DataRowView[view.Count];
			view.CopyTo( rowsArray, 0 );
			var selectedRows = rowsArray.Select( rowView => rowView.Row ).ToArray();
			var joinedRows = ( selectedRows.Join( ids, r => (int)r[DataGridHelper.GetCaseColumnName( r.Table )],
			   id => id, ( row, i ) => row 
			   ) ).ToList();

			/*
			 *  Remove them from
			 *  the collection.
			 */
			DeleteCasesExecute( joinedRows );
		}

		private void ExpandedItemsCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
		}

		#endregion

		#region Overridden Methods

		protected override void InitializeViewModel()
		{
			base.InitializeViewModel();
			EmptyCasesLabel = UIResources.GridEditorEmptyCasesLabel;			

			// Registers the three handlers by event name; Kill disposes LclEvent to drop them.
			LclEvent.addEventItem( "Scenario_Changed", new Func<object, PhdEventArgs<string>, bool>( OnScenarioChanged ) );
			LclEvent.addEventItem( "CaseListFilter_Changing", new Func<object, PhdEventArgs<string>, bool>( OnFilterChanged ) );
			LclEvent.addEventItem( "CaseList_Delete", new Action<object, PhdEventArgs<string>>( OnCaseListDeleted ) );

			// Load failures are logged and not rethrown, so the view model still finishes
			// initializing, with empty lists.
			try
			{
				LoadAvailableTables();
				LoadIdCodeLists();
			}
			catch ( Exception exc )
			{
				LogCl.Instance.GuiLogError( exc );
			}
		}

		protected override void InitializeCommands()
		{
			base.InitializeCommands();
			DeleteCaseCommand = new DelegateCommand<DataRowView>( DeleteCaseExecute );
			DeleteAllCasesCommand = new DelegateCommand( DeleteAllCasesExecute, DeleteAllCasesCanExecute );
			DropCasesCommand = new DelegateCommand<DropCommandParameterNew>( DropCasesExecute );
			EditCasesCommand = new DelegateCommand( EditExecute, EditCanExecute );
		}

		protected override void CaseDataListChanged( object sender, ListChangedEventArgs e )
		{
			base.CaseDataListChanged( sender, e );
			OnPropertyChanged( "CaseCount" );
		}

		protected override void OnSortChanged( SortFieldViewModelCollection fields )
		{
			base.OnSortChanged( fields );
			OnPropertyChanged( "CaseData" );
		}

		protected override SortFieldViewModelCollection ProcessSortFields( SortFieldViewModelCollection sortFields )
		{
			// The incoming sort fields are passed through Reduce with 3 before use.
			return sortFields.Reduce( 3 );
		}

		/// <summary>
		/// Nothing is added when the editor opens; cases arrive through drops or current-case
		/// updates.
		/// </summary>
		public override void AddInitialCases() { }

		protected override void OnCurrentCaseDataUpdated( object sender, PhdEventArgs<DataRow> e )
		{
			/*
			 *  Only care about the current case data table
			 */
			var caseRow = e.Data as DataRow;
			if ( caseRow == null ) return;

			var id = caseRow.Field<int>( "CaseCaseId" );
			// Only updates to the active case are mirrored into the grid.
			if ( ActiveCaseId != id ) return;

			/*
			 *  Get access to the grid editor
			 *  case data table.
			 */
			var rows = CaseData.Table.Select( "[Case Id] = '" + id + "'" );
			if ( rows.Length == 0 ) return;   // the case is not in the grid editor

			/*
			 *  Update the row in the 
			 *  grid editor.
			 */
			var row = rows[0];
			// The view entry is found by its row, so a sorted or filtered view does not shift it.
			var rowView = CaseData.Table.DefaultView.Cast<DataRowView>().FirstOrDefault( v => v.Row == row );

			/*
			 * Delete the existing case
			 */
			DeleteCaseExecute( rowView );

			/*
			 * Add the updated case
			 */
			var list = new List<DataRow>();
			list.Add( caseRow );
			// The row is replaced: the old view entry is deleted first, then the updated row is
			// added and the cases reloaded.
			DataHelper.AddCases( list );
			DataHelper.LoadCases();
		}

		public override string InteractionKey => string.Empty;

		protected override int GetCaseId( object dataItem )
		{
			var rowView = dataItem as DataRowView;
			return DataHelper.GetCaseId( rowView );
		}

		protected override DataView LoadCases()
		{
			// The sort, filter or attribute change flag decides how the helper builds the view.
			return DataHelper.GetCasesTable( _currSortFilterAttChanged );
		}

		#endregion


		private void LoadAvailableTables()
		{
			//get cached value
			string cachedSelectedGridEditorType = null;
			// The current table's label is remembered so the same table can be reselected after
			// the list reloads.
			if ( DataHelper.SelectedTable != null )
			{
				cachedSelectedGridEditorType = DataHelper.SelectedTable.Label;
			}

			//load available types and notify
			DataHelper.LoadAvailableTables();
			OnPropertyChanged( "AvailableTables" );

			//get select value from cached
			var sel = !string.IsNullOrEmpty( cachedSelectedGridEditorType )
				? AvailableTables.FirstOrDefault( t => t.Label == cachedSelectedGridEditorType )
								: null;

			// Fallback order: the remembered label, then the first label containing "general" in
			// any case, then the first table. With tables "Custom" and "General Info" and no
			// earlier choice, "General Info" is picked.
			if ( sel == null )
			{
				//else default to 'General'
				sel = AvailableTables.FirstOrDefault( t => t.Label.ToLower().Contains( "general" ) );
			}

			if ( sel == null && AvailableTables.Any() )
			{
				//fall back to first
				sel = AvailableTables.First();
			}

			//set
			if ( sel != null )
			{
				// The helper is set directly, so the SelectedTable setter's ID code reset does not
				// run here. An empty list keeps the earlier selection.
				DataHelper.SelectedTable = sel;
			}
			OnPropertyChanged( "SelectedTable" );
		}

		private void LoadIdCodeLists()
		{
			DataHelper.LoadIdCodeOptions();
			OnPropertyChanged( "IdCodeOptions" );
			// These go through the setters, so the BaseColumnId -1 cascade and the notifications
			// apply.
			SelectedIdCodeOption1 = IdCodeOptions.FirstOrDefault();
			SelectedIdCodeOption2 = IdCodeOptions.FirstOrDefault();
			SelectedIdCodeOption3 = IdCodeOptions.FirstOrDefault();
		}

		public void Kill()
		{
			Initialized--;
			// Each call undoes one initialization. Teardown happens only when no initializations
			// remain.
			if ( Initialized > 0 ) return;

			LclEvent.Dispose();
			_instance = null;
		}

		public void RemoveSelectedCases( List<DataRow> dataRows )
		{
			// Null or empty lists are ignored; otherwise the rows are deleted through the helper,
			// as a drag-out or delete would.
			if ( dataRows == null || !dataRows.Any() ) return;
			DataHelper.DeleteCases( dataRows );
		}
	}
}
