/*
 * Edits one filter. It takes a FilterStruc and the FilterData behind the data provider, and holds
 * the filter's groups and conditions as one flat Attributes list in which each item's Indentation
 * encodes its place in the tree. Each command first changes the data through _data, inside
 * StartOperation and EndOperation, and then mirrors that change in Attributes at positions found
 * by GetParentGroup and GetEndOfGroup. Property setters and attributes that turn dirty all end in
 * SetDirty, which marks the model changed. ClearAttributesEvents detaches and empties the list
 * once, until InitializeAttributes fills it again.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.SortFilter.Data;
using PRIVARA.ViewModels.SortFilter.Shared;

// ReSharper disable once CheckNamespace
namespace PRIVARA.ViewModels.SortFilter.Editing
{
    /// <summary>
    /// Editor of one saved filter: its groups and the field conditions in them, laid out as one
    /// list where a group's children follow it with a deeper indentation. The first two groups
    /// (the empty group and the no-filter group) are locked.
    /// </summary>
    public class FilterEditorViewModel : SortFilterEditorBase
    {
        private readonly FilterData _data;
        private ProtectionLevels _protectionLevel;
        private ObservableCollection<object> _selectedItems = new ObservableCollection<object>();

        public FilterEditorViewModel(FilterStruc model, SortFilterDataProvider data, AvailableFieldsViewModel fields) : base(data, fields)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));
            _data = data.ItemData as FilterData;
            if (_data == null)
                throw new InvalidOperationException("'data.ItemData' must be of type FilterData");

            Model = model;
            InitialProtection = model.ProtectionLevel;
            _protectionLevel = model.ProtectionLevel;
            // The level is unlocked only for the current user's own filter at Public or Private.
            // An own Public filter makes the first test false, so it is unlocked; another user's
            // Private filter makes both tests true, so it is locked; an own filter at any other
            // level is also locked.
            ProtectionLevelIsLocked = (_protectionLevel != ProtectionLevels.Public || Model.UserId != CurrentUser.CurrentUserId) &&
                                      (_protectionLevel != ProtectionLevels.Private || Model.UserId != CurrentUser.CurrentUserId);
            Attributes = new ObservableCollection<FilterAttributeViewModel>();
            InitializeAttributes();
            DropLocationValidator = new FilterAttributeDropLocationValidator(this);

            // The command is enabled only when its parameter is a FieldViewModel.
            AddFieldCommand = new DelegateCommand<object>(AddFieldExecute, parameter => parameter is FieldViewModel);
            AddGroupCommand = new DelegateCommand(AddGroupExecute);
            // Null and locked attributes are also refused in DeleteAttributeExecute itself, so a
            // direct Execute call on one of them does nothing.
            DeleteAttributeCommand = new DelegateCommand<FilterAttributeViewModel>(DeleteAttributeExecute, attribute => attribute != null && !attribute.IsLocked);
            ClearCommand = new DelegateCommand(ClearExecute);
        }

        #region Properties

        public FilterStruc Model { get; }

        public ObservableCollection<FilterAttributeViewModel> Attributes { get; }

        public ObservableCollection<object> SelectedItems
        {
            get { return _selectedItems; }
            set
            {
                _selectedItems = value;
                OnPropertyChanged(nameof(SelectedItems));
            }
        }

        public IDropLocationValidator DropLocationValidator { get; }

        public ICommand AddGroupCommand { get; }

        public ICommand DeleteAttributeCommand { get; }

        public ICommand ClearCommand { get; }

        public override int Id => Model.FilterId;

        public override int UserId => Model.UserId;

        public override bool DoNotDelete => Model.DoNotDelete;

        public override string ModelLabel
        {
            get { return Model.Label; }
            protected set
            {
                if (Model.Label == value) return;
                Model.Label = value;
                OnPropertyChanged(nameof(ModelLabel));
            }
        }

        public override ProtectionLevels InitialProtection { get; set; }

        /// <summary>
        /// Holds a pending level in _protectionLevel without writing it to the model;
        /// ModelProtectionLevel is the one that writes Model.ProtectionLevel.
        /// </summary>
        public override ProtectionLevels ProtectionLevel
        {
            get { return _protectionLevel; }
            set
            {
                if (_protectionLevel == value) return;
                _protectionLevel = value;
                SetDirty();
                OnPropertyChanged(nameof(ProtectionLevel));
            }
        }

        public override ProtectionLevels ModelProtectionLevel
        {
            get { return Model.ProtectionLevel; }
            set
            {
                if (Model.ProtectionLevel == value) return;
                // SetDirty runs before the model is changed, and this setter raises no
                // PropertyChanged.
                SetDirty();
                Model.ProtectionLevel = value;
            }
        }

        public override string SelectedGroup
        {
            get { return Model.GroupLabel; }
            set
            {
                if (Model.GroupLabel == value) return;
                Model.GroupLabel = value;
                SetDirty();
                OnPropertyChanged(nameof(SelectedGroup));
            }
        }

        public string Description
        {
            get { return Model.Description; }
            set
            {
                if (Model.Description == value) return;
                Model.Description = value;
                SetDirty();
                OnPropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// How the filter's groups are joined.
        /// </summary>
        public FilterGroupOperator Operator
        {
            // Every FilterType other than All reads as Any.
            get { return Model.FilterType == FilterTypeEnum.All ? FilterGroupOperator.All : FilterGroupOperator.Any; }
            set
            {
                var filterType = value == FilterGroupOperator.All ? FilterTypeEnum.All : FilterTypeEnum.Any;
                if (Model.FilterType == filterType) return;
                Model.FilterType = filterType;
                SetDirty();
                OnPropertyChanged(nameof(Operator));
            }
        }

        #endregion

        #region Methods

        protected override void SetDirty()
        {
            // Every call sets the status to Change, whatever it was before.
            Model.Status = RecordStatus.Change;
            base.SetDirty();
        }

        public override void ValidateAttributes()
        {
        }

        public override void ClearAttributesEvents()
        {
            // A second call returns at once; InitializeAttributes clears the flag again.
            if (AttributesCleared) return;
            AttributesCleared = true;
            // The collection handler is detached first, so emptying the list below does not run
            // it.
            Attributes.CollectionChanged -= OnAttributesCollectionChanged;
            foreach (var attribute in Attributes)
            {
                attribute.PropertyChanged -= OnAttributePropertyChanged;
            }
            Attributes.Clear();
        }

        private void InitializeAttributes()
        {
            // Each attribute is hooked before it is added, and CollectionChanged is attached only
            // after the loop, so no attribute gets its handler twice.
            foreach (var attribute in _data.GetAttributes(this))
            {
                attribute.PropertyChanged += OnAttributePropertyChanged;
                Attributes.Add(attribute);
            }
            Attributes.CollectionChanged += OnAttributesCollectionChanged;
            AttributesCleared = false;
        }

        private void OnAttributesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (FilterAttributeViewModel attribute in e.OldItems)
                    attribute.PropertyChanged -= OnAttributePropertyChanged;
            if (e.NewItems != null)
                foreach (FilterAttributeViewModel attribute in e.NewItems)
                    attribute.PropertyChanged += OnAttributePropertyChanged;
        }

        private void OnAttributePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only an attribute turning dirty marks the filter dirty; one turning clean is
            // ignored.
            if (e.PropertyName == IsDirtyPropertyName && sender is FilterAttributeViewModel attribute && attribute.IsDirty)
                SetDirty();
        }

        /// <summary>
        /// The group an attribute belongs to: the nearest group above it with a smaller
        /// indentation; null for a group placed directly on the filter.
        /// </summary>
        private FilterGroupViewModel GetParentGroup(FilterAttributeViewModel attribute)
        {
            // For the list G0 (indentation 0), F (1), G1 (1), F2 (2), the parent of F2 is G1 and
            // the parent of G1 is G0. An attribute that is not in the list gives -1, the loop
            // never runs, and null comes back.
            int index = Attributes.IndexOf(attribute);
            for (int i = index - 1; i >= 0; i--)
            {
                if (Attributes[i] is FilterGroupViewModel group && group.Indentation < attribute.Indentation)
                    return group;
            }
            return null;
        }

        /// <summary>
        /// Position just past the last descendant of the given group.
        /// </summary>
        private int GetEndOfGroup(FilterGroupViewModel group)
        {
            int index = Attributes.IndexOf(group) + 1;
            // With a group at index 2 with indentation 1, items at 3 and 4 with indentation 2 and
            // an item at 5 with indentation 1, the result is 5.
            while (index < Attributes.Count && Attributes[index].Indentation > group.Indentation)
                index++;
            return index;
        }

        /// <summary>
        /// Adds the field to the selected group, else to the last group.
        /// </summary>
        private void AddFieldExecute(object parameter)
        {
            var field = parameter as FieldViewModel;
            // Of the selected groups the last one wins; with none selected, the last group of the
            // whole list is used. Without a field or a group the method returns before any
            // operation starts.
            var group = SelectedItems?.OfType<FilterGroupViewModel>().LastOrDefault()
                        ?? Attributes.OfType<FilterGroupViewModel>().LastOrDefault();
            if (field == null || group == null) return;

            StartOperation();
            var attribute = _data.AddNewFieldAttribute(group, field);
            // When the data gives back no attribute, nothing is inserted and the filter stays
            // clean, yet EndOperation still runs.
            if (attribute != null)
            {
                // Inserting at the end of the group puts the new field after all of its
                // descendants, nested groups included.
                Attributes.Insert(GetEndOfGroup(group), attribute);
                SetDirty();
            }
            EndOperation();
        }

        private void AddGroupExecute()
        {
            StartOperation();
            // A new base group is top level, so the end of the list lies past every other group's
            // descendants.
            Attributes.Add(_data.AddNewBaseGroupAttribute(this));
            SetDirty();
            EndOperation();
        }

        private void DeleteAttributeExecute(FilterAttributeViewModel attribute)
        {
            if (attribute == null || attribute.IsLocked) return;

            StartOperation();
            // The parent is looked up before any removal, as the lookup needs the attribute's
            // current index.
            var parent = GetParentGroup(attribute);
            if (attribute is FilterFieldViewModel field)
            {
                // A field with no parent group is taken out of the list but not passed to the
                // data.
                if (parent != null) _data.DeleteField(field, parent);
                Attributes.Remove(field);
            }
            else if (attribute is FilterGroupViewModel group)
            {
                // A group with no parent group is deleted from the filter itself.
                if (parent != null)
                    _data.DeleteGroup(group, parent);
                else
                    _data.DeleteGroup(group, this);
                int end = GetEndOfGroup(group);
                // Removing from the end keeps the remaining indexes valid, and the group stays at
                // its index until it is removed last. With the group at 3 and its end at 6, items
                // 5, 4 and 3 go.
                for (int i = end - 1; i >= Attributes.IndexOf(group); i--)
                    Attributes.RemoveAt(i);
            }
            SetDirty();
            EndOperation();
        }

        /// <summary>
        /// Leaves the two base groups and empties the second one.
        /// </summary>
        private void ClearExecute()
        {
            StartOperation();
            _data.ClearAttributesAfterFirstChild(this);
            // Entries 0 and 1, the two base groups, stay in the list; everything after them,
            // including the second group's contents, is removed from the end.
            for (int i = Attributes.Count - 1; i >= 2; i--)
                Attributes.RemoveAt(i);
            SetDirty();
            EndOperation();
        }

        #endregion
    }
}
