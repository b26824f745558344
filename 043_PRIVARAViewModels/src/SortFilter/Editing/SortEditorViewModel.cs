/*
 * Edits one sort order: a list of sort attributes, each of which can hold sub-total rows, plus the
 * order's label, description, thresholds and protection level. The constructor wraps each
 * SortFieldsStruc of the model in a SortAttributeViewModel, then hooks collection and property
 * events, and builds the commands last. The indent, delete, add and drop commands change
 * Attributes and the sub-total lists, pairing each change with a call on the shared SortData and
 * bracketing the work with StartOperation and EndOperation. Event handlers keep record statuses,
 * the dirty flag and the grouping chain in step through UpdateGrouping.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.SortFilter.Data;
using PRIVARA.ViewModels.SortFilter.Misc;
using PRIVARA.ViewModels.SortFilter.Shared;

namespace PRIVARA.ViewModels.SortFilter.Editing
{
	public class SortEditorViewModel : SortFilterEditorBase
	{
		#region Fields

		/// <summary>
		/// Taken from the provider's ItemData; the constructor throws if it is not a SortData, so
		/// it is never null once construction succeeds.
		/// </summary>
		private readonly SortData _data;
		private readonly SortEditorDragDropProvider _dragDropProvider;
		/// <summary>
		/// Typed as object because tree nodes of both kinds, attributes and sub-totals, can be
		/// expanded or selected.
		/// </summary>
		private ObservableCollection<object> _expandedItems;
		private ObservableCollection<object> _selectedItems;
		private bool _allExpanded;
		/// <summary>
		/// Re-entry guard for UpdateGrouping: setting IsGrouped inside its loop raises
		/// PropertyChanged, which calls UpdateGrouping again, and this flag makes that nested call
		/// return at once.
		/// </summary>
		private bool _updatingGroups;
		private bool? _allExpandedState;
		/// <summary>
		/// Working copy of the protection level, separate from the model's own level exposed
		/// through ModelProtectionLevel.
		/// </summary>
		private ProtectionLevels _protectionLevel;

		#endregion Fields

		#region .ctor

		public SortEditorViewModel(SortOrderStruc model, SortFilterDataProvider data, AvailableFieldsViewModel fields) : base(data, fields)
		{
			Attributes = new ObservableCollection<SortAttributeViewModel>();
			if (model == null)
				throw new ArgumentNullException("model");
			_data = data.ItemData as SortData;
			if (_data == null)
				throw new InvalidOperationException("'data.ItemData' must be of type SortData");

			Model = model;
			InitialProtection = model.ProtectionLevel;
			_protectionLevel = Model.ProtectionLevel;
			// Unlocked only when the current user owns the model and its level is Public or
			// Private; any other combination locks the level.
			ProtectionLevelIsLocked = (_protectionLevel != ProtectionLevels.Public || Model.UserId != CurrentUser.CurrentUserId) &&
			                          (_protectionLevel != ProtectionLevels.Private || Model.UserId != CurrentUser.CurrentUserId);
			// BuildViewModel runs before InitializeCommands so SelectedItems exists before any
			// CanExecute handler reads it.
			_dragDropProvider = new SortEditorDragDropProvider(this, _data);
			BuildViewModel();
			InitializeCommands();
		}

		#endregion .ctor

		#region Commands

		public ICommand ToggleAllExpandedCommand { get; private set; }
		public ICommand IncreaseIndentCommand { get; private set; }
		public ICommand DecreaseIndentCommand { get; private set; }
		public ICommand DeleteAttributeCommand { get; private set; }
		public ICommand DeleteSubTotalCommand { get; private set; }
		public ICommand DropInSpaceCommand { get; private set; }
		public ICommand DropOnAttributeCommand { get; private set; }
		public ICommand DropOnSubTotalCommand { get; private set; }
		public ICommand DeleteSelectedItemsCommand { get; private set; }

		#endregion Commands

		#region Properties

		public SortOrderStruc Model { get; private set; }
		public ObservableCollection<SortAttributeViewModel> Attributes { get; }

		public override int Id
		{
			get { return Model.C_ListSortOrderId; }
		}

		public override int UserId
		{
			get { return Model.UserId; }
		}

		public override bool DoNotDelete
		{
			get { return Model.DoNotDelete; }
		}

		public override string ModelLabel
		{
			get { return Model.Label; }
			// Unlike the other setters here, this one does not call SetDirty.
			protected set
			{
				if (Model.Label == value)
					return;
				Model.Label = value;
				OnPropertyChanged(() => ModelLabel);
			}
		}

		public bool NoSubTotals
		{
			get { return Model.NoSubTotals; }
			set
			{
				if (Model.NoSubTotals == value)
					return;
				Model.NoSubTotals = value;
				SetDirty();
				OnPropertyChanged(() => NoSubTotals);
			}
		}

		public override ProtectionLevels InitialProtection { get; set; }

		public override ProtectionLevels ProtectionLevel
		{
			get { return _protectionLevel; }
			set
			{
				if (_protectionLevel == value)
					return;
				_protectionLevel = value;
				// Calls base.SetDirty directly, so this setter does not set the model's Status to
				// Change and leaves Model.ProtectionLevel untouched.
				base.SetDirty();
				OnPropertyChanged(() => ProtectionLevel);
			}
		}
		public override ProtectionLevels ModelProtectionLevel
		{
			get { return Model.ProtectionLevel; }
			set
			{
				if (Model.ProtectionLevel == value)
					return;
				// Marks the record changed before the write; this setter raises no
				// PropertyChanged.
				SetDirty();
				Model.ProtectionLevel = value;
			}
		}

		public string Description
		{
			get { return Model.Description; }
			set
			{
				if (Model.Description == value)
					return;
				Model.Description = value;
				SetDirty();
				OnPropertyChanged(() => Description);
			}
		}

		public override string SelectedGroup
		{
			get { return Model.GroupLabel; }
			set
			{
				if (Model.GroupLabel == value)
					return;
				Model.GroupLabel = value;
				SetDirty();
				OnPropertyChanged(() => SelectedGroup);
			}
		}

		public byte SubTotalThreshold
		{
			get { return Model.SubTotalThreshold; }
			set
			{
				if (Model.SubTotalThreshold == value)
					return;
				Model.SubTotalThreshold = value;
				SetDirty();
				OnPropertyChanged(() => SubTotalThreshold);
			}
		}

		public bool TotalThreshold
		{
			// Stored as a byte: only 1 reads as true, any other value as false, and the setter
			// writes 1 or 0.
			get { return Model.TotalThreshold == 1; }
			set
			{
				var val = Convert.ToByte(value == true ? 1 : 0);
				if (val == Model.TotalThreshold)
					return;
				Model.TotalThreshold = val;
				SetDirty();
				OnPropertyChanged(() => TotalThreshold);
			}
		}

		public IDropLocationValidator DropLocationValidator
		{
			// The same provider that performs drops also answers drop-location checks.
			get { return _dragDropProvider; }
		}

		public ObservableCollection<object> SelectedItems
		{
			get { return _selectedItems; }
			set
			{
				_selectedItems = value;
				OnPropertyChanged(() => SelectedItems);
			}
		}

		public ObservableCollection<object> ExpandedItems
		{
			get { return _expandedItems; }
			set
			{
				_expandedItems = value;
				OnPropertyChanged(() => ExpandedItems);
			}
		}

		public bool AllExpanded
		{
			get { return _allExpanded; }
			set
			{
				_allExpanded = value;
				OnPropertyChanged(() => AllExpanded);
			}
		}

		public bool? AllExpandedState
		{
			get { return _allExpandedState; }
			set
			{
				// A null (indeterminate) state leaves AllExpanded as it was; true or false is
				// copied into AllExpanded before the tri-state value is stored.
				if (value != null)
					AllExpanded = (bool)value;
				_allExpandedState = value;
				OnPropertyChanged(() => AllExpandedState);
			}
		}

		public bool HasSubTotals
		{
			get { return Attributes.Any(attribute => attribute.HasSubTotals); }
		}

		public bool CanExpand
		{
			// Computed, so the event handlers raise its change by hand whenever attributes or
			// their sub-totals may have changed.
			get { return HasSubTotals; }
		}

		#endregion Properties

		#region Methods

		protected override void SetDirty()
		{
			// Every edit made through this override marks the persisted record as changed before
			// the base dirty state is raised.
			Model.Status = RecordStatus.Change;
			base.SetDirty();
		}

		public override void ClearDirty()
		{
			// Clears each attribute's own dirty state together with the editor's.
			foreach (var attribute in Attributes)
			{
				attribute.ClearDirty();
			}
			base.ClearDirty();
		}

		public override void ValidateAttributes()
		{
		}

		private void ToggleAllExpandedExecute(bool allExpanded)
		{
			AllExpandedState = allExpanded;
		}

		private void IncreaseIndentExecute()
		{
			// Only attribute rows can be indented; sub-total rows in the selection are ignored.
			var selectedAttributes = SelectedItems.OfType<SortAttributeViewModel>().ToList();
			if (selectedAttributes.Count == 0) return;

			StartOperation();
			// Select is deferred, so IndexOf runs during the loop, after earlier removals.
			// Example: A grouped at 0, B and C selected at 1 and 2; B moves under A, then C is at
			// 1, its predecessor is still A, and it goes to sub-total position 1.
			var indexArray = selectedAttributes.OrderBy(selectedAttribute => Attributes.IndexOf(selectedAttribute)).ToList().Select(selectedAttribute => Attributes.IndexOf(selectedAttribute));
			var insertIndex = 0;
			foreach (var index in indexArray)
			{
				// The first row, or a row whose predecessor is not grouped, has no parent to move
				// under.
				if (index <= 0) continue;
				var attribute = Attributes[index];
				var previousAttribute = Attributes[index - 1];
				if (!previousAttribute.IsGrouped) continue;
				// insertIndex starts at 0, so moved attributes go to the front of the parent's
				// sub-totals in selection order: A with [X] plus B and C gives [B, C, X].
				var subTotal = _data.MoveAttributeToSubTotal(attribute, this, previousAttribute, insertIndex);
				Attributes.Remove(attribute);
				previousAttribute.SubTotals.Insert(insertIndex++, subTotal);
				// The parent is expanded so its new sub-totals are visible.
				if (!ExpandedItems.Contains(previousAttribute))
					ExpandedItems.Add(previousAttribute);
			}
			SetDirty();
			EndOperation();
		}

		private bool IncreaseIndentCanExecute()
		{
			if (SelectedItems.Count == 0)
				return false;

			var selectedAttributes = SelectedItems.OfType<SortAttributeViewModel>().ToList();
			if (selectedAttributes.Count == 0)
				return false;

			// The rows above the first selected row decide the parent: it must exist, be grouped
			// and not be one of the listed columns.
			var minSelectedIndex = selectedAttributes.Min(selectedAttribute => Attributes.IndexOf(selectedAttribute));
			if (minSelectedIndex <= 0)
				return false;
			// Column 176 is never allowed to become a sub-total.
			if (selectedAttributes.Any(s => s.ColumnId == 176))
				return false;
			if (selectedAttributes.Any(a => a.CanGroup == false))
				return false;

			var previousAttribute = Attributes[minSelectedIndex - 1];
			if (!previousAttribute.IsGrouped)
				return false;
			if (previousAttribute.ColumnId == 176 || previousAttribute.ColumnId == 8 || previousAttribute.ColumnId == 9 || previousAttribute.ColumnId == 290)
				return false;
			// already defined
			foreach (var selectedAttribute in selectedAttributes)
			{
				if (previousAttribute.SubTotals.Any(x => x.Label == selectedAttribute.Label))
					return false;
			}

			// Selected rows must be contiguous: with the minimum at 2 and indices 2, 3, 5, index 5
			// meets an expected 4 and the check fails.
			var nextExpectedIndex = minSelectedIndex;
			var indexCollection = selectedAttributes.Select(selectedAttribute => Attributes.IndexOf(selectedAttribute)).OrderBy(selectedAttribute => selectedAttribute);
			foreach (var index in indexCollection)
			{
				if (index == 0 || nextExpectedIndex != index) return false;

				nextExpectedIndex++;
				var attribute = Attributes[index];
				var valid = Attributes[index - 1].IsGrouped || previousAttribute.IsGrouped;
				// A grouped attribute or one that already holds sub-totals cannot itself become a
				// sub-total.
				valid &= (attribute.IsGrouped == false && attribute.SubTotals.Count == 0);
				if (!valid) return false;
			}

			return true;
		}

		private void DecreaseIndentExecute()
		{
			if (SelectedItems.Count == 0) return;

			// Only sub-total rows can be outdented; attribute rows in the selection are ignored.
			var selectedAttributes = SelectedItems.OfType<SortSubTotalViewModel>().ToList();
			if (selectedAttributes.Count == 0) return;
			StartOperation();

			// we need to go backwards on the list otherwise elements are moved in wrong order
			for (var index = selectedAttributes.Count - 1; index >= 0; index--)
			{
				var selectedItem = selectedAttributes[index];
				var containerAttribute = Attributes.FirstOrDefault(x => x.SubTotals.Contains(selectedItem));
				if (containerAttribute == null) continue;
				var subTotalIndex = containerAttribute.SubTotals.IndexOf(selectedItem);
				containerAttribute.SubTotals.Remove(selectedItem);
				// An emptied parent is collapsed so the view drops its expanded entry.
				if (containerAttribute.SubTotals.Count == 0)
					CollapseAttribute(containerAttribute);
				var fieldName = selectedItem.Label;
				// Only labels found among the available fields can come back as attributes; for
				// others the loop moves on after the removal above.
				if (Fields.FieldGroups.SelectMany(x => x.Fields).FirstOrDefault(x => x.Label == fieldName) == null) continue;
				// Each promoted row is placed directly after its parent. Example: A holds S1 and
				// S2, both selected; S2 goes to A+1, then S1 to A+1, giving A, S1, S2.
				var attribute = _data.MoveSubTotalToAttribute(selectedItem, containerAttribute, this, Attributes.IndexOf(containerAttribute) + 1);
				if (attribute == null)
				{
					// Its column cannot be a sort field, so it stays under its parent.
					containerAttribute.SubTotals.Insert(subTotalIndex, selectedItem);
					continue;
				}
				var nextIndex = Attributes.IndexOf(containerAttribute) + 1;
				Attributes.Insert(nextIndex, attribute);
			}
			SetDirty();
			EndOperation();
		}

		private bool DecreaseIndentCanExecute()
		{
			if (SelectedItems.Count == 0)
				return false;
			// A mixed selection disables the command entirely.
			if (SelectedItems.Any(x => x is SortSubTotalViewModel == false))
				return false;

			var selectedAttributes = SelectedItems.OfType<SortSubTotalViewModel>().ToList();
			// Used below to allow a duplicate label only under the last attribute that holds
			// sub-totals.
			var lastContainer = Attributes.LastOrDefault(a => a.SubTotals.Count > 0);
			foreach (var selectedAttribute in selectedAttributes)
			{
				// Sub-totals with no label or with an Id of zero or less cannot be promoted.
				if (string.IsNullOrEmpty(selectedAttribute.Label) || selectedAttribute.Id <= 0)
					return false;

				var containerAttribute = Attributes.FirstOrDefault(x => x.SubTotals.Contains(selectedAttribute));
				// A label already present as a top-level attribute would create a duplicate sort
				// field.
				if (Attributes.Any(x => x.Label == selectedAttribute.Label))
					return false;

				// Columns 8 and 9 exclude 176, and 176 excludes 8 and 9, matching the rule in
				// AddFieldCanExecute.
				switch (selectedAttribute.ColumnId)
				{
					case 8:
						if (Attributes.Any(x => x.ColumnId == 176))
							return false;
						break;
					case 9:
						if (Attributes.Any(x => x.ColumnId == 176))
							return false;
						break;
					case 176:
						if (Attributes.Any(x => x.ColumnId == 8 || x.ColumnId == 9))
							return false;
						break;
				}

				// When another sub-total with the same label but a different Id exists, promotion
				// is allowed only if this one sits under the last attribute that has sub-totals.
				if (Attributes.Any(x =>
					x.SubTotals.Any(y => y.Label == selectedAttribute.Label && !(y.Id == selectedAttribute.Id))))
				{
					if (containerAttribute?.Label != lastContainer?.Label) return false;
				}
			}
			// An empty selection yields false.
			return selectedAttributes.Count != 0;
		}

		private void DeleteAttributeExecute(SortAttributeViewModel attribute)
		{
			if (attribute == null) return;
			DeleteAttribute(attribute);
			SetDirty();
		}

		private bool DeleteAttributeCanExecute(SortAttributeViewModel attribute)
		{
			if (attribute == null) return false;
			// The grand-total attribute cannot be deleted.
			return !attribute.IsGrandTotal;
		}

		private void DeleteSubTotalExecute(SortSubTotalViewModel subTotal)
		{
			if (subTotal == null) return;
			StartOperation();
			DeleteSubTotal(subTotal);
			SetDirty();
			EndOperation();
		}

		private void DropInSpaceExecute(DropCommandParameterNew parameter)
		{
			StartOperation();
			// The type argument names the kind of target dropped onto; SetDirty runs whether or
			// not the provider changed anything.
			_dragDropProvider.DoDropOperation<SortEditorViewModel>(parameter);
			SetDirty();
			EndOperation();
		}

		private void DropOnAttributeExecute(DropCommandParameterNew parameter)
		{
			StartOperation();
			_dragDropProvider.DoDropOperation<SortAttributeViewModel>(parameter);
			SetDirty();
			EndOperation();
		}

		private void DropOnSubTotalExecute(DropCommandParameterNew parameter)
		{
			StartOperation();
			_dragDropProvider.DoDropOperation<SortSubTotalViewModel>(parameter);
			SetDirty();
			EndOperation();
		}

		private bool DropOnSubtotalCanExecute(DropCommandParameterNew parameter)
		{
			// Only a field from the available list that can be grouped may be dropped onto a
			// sub-total.
			var field = parameter.Data as FieldViewModel;
			if (field == null) return false;
			return field.CanGroup;
		}

		private void DeleteSelectedItemsExecute()
		{
			StartOperation();

			// Attributes are removed first; a selected sub-total whose parent was among them then
			// has no container, and DeleteSubTotal returns without acting on it.
			var attributes = SelectedItems.OfType<SortAttributeViewModel>().ToList();
			if (attributes.Any())
			{
				foreach (var attribute in attributes)
				{
					DeleteAttribute(attribute);
				}
			}

			var subTotals = SelectedItems.OfType<SortSubTotalViewModel>().ToList();
			if (subTotals.Any())
			{
				foreach (var subTotal in subTotals)
				{
					DeleteSubTotal(subTotal);
				}

			}

			SetDirty();
			EndOperation();
		}

		private bool DeleteSelectedItemsCanExecute()
		{
			// Also guards against a null selection.
			return SelectedItems != null && SelectedItems.Count > 0;
		}

		private void AddFieldExecute(object parameter)
		{
			var field = parameter as FieldViewModel;
			if (field == null) return;
			StartOperation();
			// The attribute is appended to the end of Attributes, and the call on SortData
			// receives -1 as its position.
			var attribute = _data.AddFieldToAttributes(field, this, -1);
			Attributes.Add(attribute);
			// The selection is replaced so only the new attribute is selected.
			SelectedItems.Clear();
			SelectedItems.Add(attribute);
			// Grouping is recomputed from the new attribute downward.
			UpdateGrouping(attribute);
			SetDirty();
			EndOperation();
		}

		private bool AddFieldCanExecute(object parameter)
		{
			var field = parameter as FieldViewModel;

			if (field == null) return false;
			// A field already used as a sort attribute cannot be added twice.
			var res = Attributes.All(attribute => attribute.ColumnId != field.Id);

			// Column 176 cannot be combined with columns 8 or 9, in either direction.
			if (field.Id == 176 && res)
				res = Attributes.All(a => a.ColumnId != 8 && a.ColumnId != 9);
			if (field.Id == 8 && res)
				res = Attributes.All(a => a.ColumnId != 176);
			if (field.Id == 9 && res)
				res = Attributes.All(a => a.ColumnId != 176);
			return res;
		}

		private void OnAttributesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Removed attributes are detached, marked for deletion and disposed, so deleting a row
			// from Attributes is enough to queue the record's delete.
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
			{
				if (e.OldItems != null)
				{
					foreach (SortAttributeViewModel attribute in e.OldItems)
					{
						attribute.PropertyChanged -= OnAttributePropertyChanged;
						attribute.Model.Status = RecordStatus.Delete;
						attribute.Dispose();
					}
				}
			}

			// Attributes loaded in InitializeAttributesCollection are added before this handler is
			// attached, so only later additions are marked Insert.
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
			{
				foreach (SortAttributeViewModel attribute in e.NewItems)
				{
					attribute.PropertyChanged += OnAttributePropertyChanged;
					attribute.Model.Status = RecordStatus.Insert;
				}
			}

			// Reset and Move actions change no statuses and only trigger this full regroup.
			UpdateGrouping();

			OnPropertyChanged(() => CanExpand);
		}

		private void OnAttributePropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var attribute = sender as SortAttributeViewModel;
			if (attribute == null)
				return;

			// An attribute's dirty notification marks the whole editor dirty; a change back to
			// clean is ignored.
			if (e.PropertyName == IsDirtyPropertyName && attribute.IsDirty)
				SetDirty();
			else if (e.PropertyName == "IsGrouped")
			{
				// A grouping change can invalidate rows below it, so regrouping starts at this
				// attribute.
				UpdateGrouping(attribute);
			}

			OnPropertyChanged(() => CanExpand);
		}

		private void BuildViewModel()
		{
			InitializeAttributesCollection(Model.sortFields);

			SelectedItems = new ObservableCollection<object>();
			ExpandedItems = new ObservableCollection<object>();
			UpdateGrouping();
		}

		private void InitializeCommands()
		{
			// ToggleAllExpanded and DeleteSubTotal have no CanExecute and are always enabled.
			ToggleAllExpandedCommand = new DelegateCommand<bool>(ToggleAllExpandedExecute);
			IncreaseIndentCommand = new DelegateCommand(IncreaseIndentExecute, IncreaseIndentCanExecute);
			DecreaseIndentCommand = new DelegateCommand(DecreaseIndentExecute, DecreaseIndentCanExecute);
			DeleteAttributeCommand = new DelegateCommand<SortAttributeViewModel>(DeleteAttributeExecute, DeleteAttributeCanExecute);
			DeleteSubTotalCommand = new DelegateCommand<SortSubTotalViewModel>(DeleteSubTotalExecute);
			DropInSpaceCommand = new DelegateCommand<DropCommandParameterNew>(DropInSpaceExecute);
			DropOnAttributeCommand = new DelegateCommand<DropCommandParameterNew>(DropOnAttributeExecute);
			DropOnSubTotalCommand = new DelegateCommand<DropCommandParameterNew>(DropOnSubTotalExecute, DropOnSubtotalCanExecute);
			DeleteSelectedItemsCommand = new DelegateCommand(DeleteSelectedItemsExecute, DeleteSelectedItemsCanExecute);
			AddFieldCommand = new DelegateCommand<object>(AddFieldExecute, AddFieldCanExecute);
		}

		public override void ClearAttributesEvents()
		{
			// AttributesCleared makes the teardown run once until InitializeAttributesCollection
			// resets it.
			if (AttributesCleared) return;
			AttributesCleared = true;
			try
			{
				// Handlers are detached before Clear so clearing does not reach
				// OnAttributesCollectionChanged, which would mark records deleted and dispose
				// them.
				Attributes.CollectionChanged -= OnAttributesCollectionChanged;
				foreach (var attribute in Attributes)
				{
					attribute.PropertyChanged -= OnAttributePropertyChanged;
				}
				Attributes.Clear();
			}
			catch
			{
				//necessary for shutting down the application
			}
		}

		private void InitializeAttributesCollection(IList<SortFieldsStruc> attributes)
		{
			// Re-initialising first tears down any attributes already loaded.
			if (Attributes.Any()) ClearAttributesEvents();
			if (attributes != null)
			{
				foreach (SortFieldsStruc attribute in attributes)
				{
					var newAttribute = new SortAttributeViewModel(attribute);
					newAttribute.PropertyChanged += OnAttributePropertyChanged;
					Attributes.Add(newAttribute);
				}
			}

			// Subscribing only after the loop keeps loaded attributes from being marked Insert.
			Attributes.CollectionChanged += OnAttributesCollectionChanged;
			AttributesCleared = false;
		}

		private void DeleteAttribute(SortAttributeViewModel attribute)
		{
			if (attribute == null) return;
			// SortData is updated before the removal; the removal then raises the collection event
			// that marks the record deleted and disposes the view model.
			_data.DeleteAttribute(attribute, this);
			Attributes.Remove(attribute);
		}

		private void DeleteSubTotal(SortSubTotalViewModel subTotal)
		{
			if (subTotal == null)
				return;

			var attribute = Attributes.FirstOrDefault(att => att.SubTotals.Contains(subTotal));
			if (attribute == null) return;
			// SortData is updated first, then the row is removed and an emptied parent collapsed.
			_data.DeleteSubTotal(subTotal, attribute);
			attribute.SubTotals.Remove(subTotal);
			if (attribute.SubTotals.Count == 0)
				CollapseAttribute(attribute);
		}

		/// <summary>
		/// Walks from the start attribute to the end: an attribute stays grouped only if its
		/// predecessor is grouped, so one ungrouped row ungroups all rows below it. Example: A not
		/// grouped, B and C grouped; B becomes ungrouped, then C does because B now is.
		/// </summary>
		private void UpdateGrouping(SortAttributeViewModel startAttribute = null)
		{
			if (_updatingGroups) return;
			_updatingGroups = true;
			var startIndex = 0;
			if (startAttribute != null)
				startIndex = Attributes.IndexOf(startAttribute);
			var count = Attributes.Count;
			SortAttributeViewModel previousAttribute = null;
			// The start attribute itself has no predecessor in this walk, so it is never ungrouped
			// or disabled here.
			for (var i = startIndex; i < count; i++)
			{
				var attribute = Attributes[i];
				if (previousAttribute != null)
				{
					if (attribute.IsGrouped && previousAttribute.IsGrouped == false)
						attribute.IsGrouped = false;
					// Grouping is enabled only for attributes that can group and follow a grouped
					// attribute.
					attribute.GroupEnabled = attribute.CanGroup && previousAttribute.IsGrouped;
				}

				// Attributes without sub-totals are removed from the expanded set.
				if (attribute.SubTotals.Count == 0)
					CollapseAttribute(attribute);

				previousAttribute = attribute;
			}
			_updatingGroups = false;
		}

		private void CollapseAttribute(SortAttributeViewModel attribute)
		{
			// Queued on the dispatcher rather than run immediately, so ExpandedItems changes only
			// after the current call returns.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				if (attribute != null && ExpandedItems.Contains(attribute))
					ExpandedItems.Remove(attribute);
			}));
		}

		#endregion Methods
	}
}
