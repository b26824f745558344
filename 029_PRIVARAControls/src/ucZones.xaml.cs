/*
 * Code-behind for the fields, reservoirs and zones editor, bound to the FieldsViewModel singleton
 * and showing that three-level hierarchy in the FieldsList data presenter. The constructor
 * registers five routed commands for adding and deleting fields, reservoirs and zones, loads the
 * view model, and sets up dialog-lock behaviors and the single-user prompt from the user's
 * power-user status and the database's single-user mode. Each add or delete first calls
 * EndEditMode, which commits pending edits and refreshes the collection views from the item up to
 * the field list; each add then puts the new item's Label cell into edit mode. Dispose and the
 * Unloaded handler remove the bindings and behaviors set up here.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using Dal = PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.Controls
{
	/// <summary>
	/// Interaction logic for ucZones.xaml
	/// </summary>
	public partial class UcZones : IFormBuilderComponent
	{
		public UcZones()
		{
			InitializeComponent();

			// In the designer the constructor stops after InitializeComponent, so no commands,
			// data loading or database calls run at design time.
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}

			// Each command is created per control and bound only in this control's
			// CommandBindings, so it executes only when routed through this control.
			DeleteFieldCommand = new RoutedUICommand("Delete Field", "DeleteFieldCommand", typeof(UcZones));
			CommandBindings.Add(new CommandBinding(DeleteFieldCommand, DeleteFieldExecuted, DeleteFieldCanExecute));

			DeleteReservoirCommand = new RoutedUICommand("Delete Reservoir", "DeleteReservoirCommand", typeof(UcZones));
			CommandBindings.Add(new CommandBinding(DeleteReservoirCommand, DeleteReservoirExecuted, DeleteReservoirCanExecute));

			DeleteZoneCommand = new RoutedUICommand("Delete Zone", "DeleteZoneCommand", typeof(UcZones));
			CommandBindings.Add(new CommandBinding(DeleteZoneCommand, DeleteZoneExecuted, DeleteZoneCanExecute));

			AddReservoirCommand = new RoutedUICommand("Add Reservoir", "AddReservoirCommand", typeof(UcZones));
			CommandBindings.Add(new CommandBinding(AddReservoirCommand, AddReservoirExecuted, AddReservoirCanExecute));

			AddZoneCommand = new RoutedUICommand("Add Zone", "AddZoneCommand", typeof(UcZones));
			CommandBindings.Add(new CommandBinding(AddZoneCommand, AddZoneExecuted, AddZoneCanExecute));


			// Load runs before the filter is cleared and the first work-list item is selected;
			// FirstOrDefault leaves SelectedNote null when the work list is empty.
			FieldsViewModel.Instance.Load();
			FieldsViewModel.Instance.FilterString = string.Empty;
			FieldsViewModel.Instance.SelectedNote = FieldsViewModel.Instance.WorkList.FirstOrDefault();
			DataContext = FieldsViewModel.Instance;


			//
			// Attach behaviors to all regions on the form
			//
			if (DialogLockBehavior.HasBehavior(this))
				DialogLockBehavior.DetachFromElement(this);

			if (DialogLockBehavior.HasBehavior(HeaderGrid))
				DialogLockBehavior.DetachFromElement(HeaderGrid);

			if (DialogLockBehavior.HasBehavior(SidePanelGrid))
				DialogLockBehavior.DetachFromElement(SidePanelGrid);

			if (DialogLockBehavior.HasBehavior(XamDataContentGrid))
				DialogLockBehavior.DetachFromElement(XamDataContentGrid);

			// The checks above detach any existing lock so these attaches never stack. Locks are
			// attached unless the user is a power user and the database is already in single-user
			// mode; for example, a power user on a multi-user database is locked, each lock tied
			// to the InSingleUser property of CurrentUserClass.Instance.
			if (!CurrentUserClass.Instance.IsPowerUser || !Dal.PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
			{
				DialogLockBehavior.AttachToElement(this, "InSingleUser", CurrentUserClass.Instance, true);
				DialogLockBehavior.AttachToElement(HeaderGrid, "InSingleUser", CurrentUserClass.Instance, true);
				DialogLockBehavior.AttachToElement(SidePanelGrid, "InSingleUser", CurrentUserClass.Instance, true);
				DialogLockBehavior.AttachToElement(XamDataContentGrid, "InSingleUser", CurrentUserClass.Instance, true);
			}

			// The single-user prompt stays visible only for a power user whose database is not yet
			// in single-user mode, a case in which the locks above are also attached.
			if (!CurrentUserClass.Instance.IsPowerUser || Dal.PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
			{
				SingleUserText.Visibility = Visibility.Collapsed;
				SingleUserButton.Visibility = Visibility.Collapsed;
			}
		}


		/// <summary>
		/// Clears the bindings, commands, named interaction behaviors and dialog behaviors; the
		/// DialogLockBehavior locks are removed in the Unloaded handler instead.
		/// </summary>
		public void Dispose()
		{
			DataContext = null;

			CommandBindings.Clear();
			DeleteFieldCommand = null;
			DeleteReservoirCommand = null;
			DeleteZoneCommand = null;
			AddReservoirCommand = null;
			AddZoneCommand = null;

			InteractionService.RemoveBehavior("FieldsDeleteKey");
			InteractionService.RemoveBehavior("ReservoirsDeleteKey");
			InteractionService.RemoveBehavior("ZonesDeleteKey");

			DialogWindow.DetachBehaviors(this);
			DialogWindow.DetachBehaviors(FieldsList);
			DialogWindow.RemoveCustomCellValuePresenterStyles(FieldsList);
		}


		#region DELETE FIELD COMMAND

		public ICommand DeleteFieldCommand { get; set; }

		void DeleteFieldExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// The pattern match both checks the type and casts, so a null or non-field parameter
			// does nothing.
			if (e.Parameter is FieldsCl field)
			{
				// EndEditMode runs before Delete so pending edits are committed and the views
				// refreshed while the item is still in its collection.
				EndEditMode(field);
				field.Delete();
			}
		}

		/// <summary>
		/// Determine if we can delete a selected field.  We can't delete a selected field if it is in use, or a default.
		/// </summary>
        void DeleteFieldCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// CanExecute defaults to false, which covers a null parameter; the direct cast below
			// throws InvalidCastException for a parameter of another type. A field is deletable
			// only when it is neither a default field nor in use.
			e.CanExecute = false;
			if (e.Parameter == null)
			{
				return;
			}
			var f = (FieldsCl) e.Parameter;
			e.CanExecute = !f.DefaultField && !f.InUse;
        }


		private void AddFormButtonClick(object sender, RoutedEventArgs e)
		{
			var newField = FieldsViewModel.Instance.AddField();
			// The new field is added to WorkList before StartEditMode so the grid has data for it
			// when its record is looked up.
			FieldsViewModel.Instance.WorkList.Add(newField);
			StartEditMode(newField);
			CaseFieldsViewModel.Instance.ReLoad();
		}


		#endregion

		#region ADD RESERVOIR COMMAND

		public ICommand AddReservoirCommand { get; set; }

		void AddReservoirExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (e.Parameter is FieldsCl field)
			{
				EndEditMode(field);
				// The reservoir is created under the field with a fixed placeholder name, then its
				// Label cell is put into edit mode so it can be renamed at once.
				var r = field.AddReservoir("New Reservoir");
				StartEditMode(r);
				CaseFieldsViewModel.Instance.ReLoad();
			}
		}

		private void AddReservoirCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Adding a reservoir is always allowed, whatever the parameter is.
			e.CanExecute = true;
		}

		#endregion

		#region DELETE RESERVOIR COMMAND

		public ICommand DeleteReservoirCommand { get; set; }

		void DeleteReservoirExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (e.Parameter is ReservoirCl res)
			{
				EndEditMode(res);
				res.Delete();
			}
		}

		void DeleteReservoirCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;
			if (e.Parameter == null)
			{
				return;
			}
			var f = (ReservoirCl) e.Parameter;
			// Same rule as for fields: a reservoir is deletable only when it is neither a default
			// reservoir nor in use.
			e.CanExecute = !f.DefaultReservoir && !f.InUse;
		}

        #endregion

		#region ADD ZONE COMMAND

		public ICommand AddZoneCommand { get; set; }

		private void AddZoneExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (e.Parameter is ReservoirCl res)
			{
				EndEditMode(res);
				var newZones = res.AddZone();
				// The returned zone is put into edit mode; unlike the field and reservoir adds,
				// CaseFieldsViewModel is not reloaded here.
				StartEditMode(newZones);
			}
		}

		private void AddZoneCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

        #endregion

        #region DELETE ZONE COMMAND

		public ICommand DeleteZoneCommand { get; set; }

        private void DeleteZoneExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (e.Parameter is ZonesCl zone)
			{
				EndEditMode(zone);
				zone.Delete();
			}
		}

        private void DeleteZoneCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
	        e.CanExecute = false;
	        if (e.Parameter == null)
	        {
		        return;
	        }
	        var f = (ZonesCl) e.Parameter;
	        // A zone is deletable only when it is neither a default zone nor in use.
	        e.CanExecute = e.CanExecute = !f.DefaultZone && !f.InUse;
        }


        #endregion


        public void OnFormDeactivated()
		{
		}

		private void ExpandMenuItemClick(object sender, RoutedEventArgs e)
		{
			if (FieldsList == null || FieldsList.Records.Count <= 0)
			{
				return;
			}
			// ExpandAll(true) also expands descendant records, so fields, reservoirs and zones all
			// open; an empty grid is left alone.
			FieldsList.Records.ExpandAll(true);
		}

		private void ContractMenuItemClick(object sender, RoutedEventArgs e)
		{
			if (FieldsList == null || FieldsList.Records.Count <= 0)
			{
				return;
			}
			FieldsList.Records.CollapseAll(true);
		}

		private void TextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			var tb = (TextBox) sender;
			if (tb != null)
			{
				// Moving the caret to the end on focus lets typing continue after the existing
				// text.
				tb.CaretIndex = tb.Text.Length;
			}
		}

		/// <summary>
		/// Activates the Label cell of the item's record, scrolls it into view and starts editing;
		/// the true argument lets the lookup descend into child records, so reservoirs and zones
		/// are found too. A null item, record or cell returns silently.
		/// </summary>
		private void StartEditMode(object dataItem)
		{
			if (dataItem == null)
				return;
			var dr = FieldsList.GetRecordFromDataItem(dataItem, true) as DataRecord;
			if (dr == null)
				return;
			var cell = dr.Cells["Label"];

			if (cell == null)
				return;
			cell.IsActive = true;
			FieldsList.BringCellIntoView(cell);
			FieldsList.ExecuteCommand(DataPresenterCommands.StartEditMode);
		}

		/// <summary>
		/// Walks upward through parents: a zone goes to its reservoir, a reservoir refreshes its
		/// Zones and goes to its field, and a field refreshes its Reservoirs and the top-level
		/// FieldsView. For a zone, the views refreshed are its reservoir's Zones, that reservoir's
		/// field's Reservoirs, then FieldsView.
		/// </summary>
		private void EndEditMode(object dataItem)
		{
			//
			// Call given dataitem's parent to cascade EndEditMode commands back up the food chain.
			//

			if (dataItem is FieldsCl)
			{
				var field = dataItem as FieldsCl;
				RefreshCollectionView(field.Reservoirs);
				RefreshCollectionView(FieldsViewModel.Instance.FieldsView);

			}
			else if (dataItem is ReservoirCl)
			{
				var res = (ReservoirCl) dataItem;
				RefreshCollectionView(res.Zones);

				EndEditMode(res.Parent);
			}
			else if (dataItem is ZonesCl)
			{
				EndEditMode(((ZonesCl) dataItem).Parent);
			}
		}

		private void RefreshCollectionView(ListCollectionView collectionView)
		{
			if (collectionView == null)
				return;

			// CommitEdit comes first because ListCollectionView.Refresh throws
			// InvalidOperationException while an item is being edited.
			if (collectionView.IsEditingItem)
				collectionView.CommitEdit();

			collectionView.Refresh();
		}

		/// <summary>
		/// Remove behaviors on unload to save required memory.
		/// </summary>
		private void UcZones_OnUnloaded(object sender, RoutedEventArgs e)
		{
			// The four locks attached in the constructor are removed here whenever the control
			// unloads.
			DialogLockBehavior.DetachFromElement(this);
			DialogLockBehavior.DetachFromElement(HeaderGrid);
			DialogLockBehavior.DetachFromElement(SidePanelGrid);
			DialogLockBehavior.DetachFromElement(XamDataContentGrid);
		}


		#region SINGLE USER BUTTON


		private void OnSingleUserButtonClick(object sender, RoutedEventArgs e)
		{
			// goSingle stays true unless the save prompt's callback answers Cancel; it is read
			// after CheckForSave returns, so only a callback that has already run by then can stop
			// the switch.
			var goSingle = true;

			// To guard against not being able to go single user, save the current case if dirty.
			if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
			{
				CaseUtilities.Instance.CheckForSave(result =>
				{
					// If the case became clean while the prompt was open, the answer is ignored;
					// otherwise Yes saves, Cancel aborts, and any other answer goes on without
					// saving.
					if (CurrentCaseCl.Instance.Dirty == RecordStatus.Clean)
						return;

					switch (result)
					{
						case PrivaraDialogResults.Yes:
							CurrentCaseCl.Instance.Save();
							break;
						case PrivaraDialogResults.Cancel:
							goSingle = false;
							break;
					}
				},true);
			}

			if (!goSingle)
				return;

			// The mouse transaction brackets hiding the prompt and entering single-user input
			// mode, which is skipped when ViewManager is already in database mode.
			MouseManager.StartTransaction();
			SingleUserText.Visibility = Visibility.Collapsed;
			SingleUserButton.Visibility = Visibility.Collapsed;

			if (!ViewManager.InDatabaseMode)
				ViewManager.EnterSingleUserInputMode();

			MouseManager.EndTransaction();
		}


		#endregion

		private void OnCloseButtonClick(object sender, RoutedEventArgs e)
		{
			// Pending cell edits are committed before the dialog closes so they reach their
			// records.
			FieldsList.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
			Close();
		}

		private void Close()
		{
			DialogService.Instance.CloseDialogView(this);
		}
	}
}
