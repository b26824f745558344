/*
 * Drives a dialog that lists saved sorts or filters in labelled groups and edits the active one;
 * which of the two it shows follows from the runtime type of the provider's item data. The
 * constructor loads the groups and available fields, builds the commands, then either adds a new
 * item or selects an existing one. When a saved item becomes active (its IsActive changes to
 * true), an editor is fetched for it. The editor's dirty and completed-operation notifications
 * then save through SaveAndUpdate, which writes back label, group, protection level and id, and
 * moves the item between groups. The saved-item collection, its property-change subscriptions and
 * the current editor are shared state, kept in step by the property setters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.SortFilter.Contracts;
using PRIVARA.ViewModels.SortFilter.Data;
using PRIVARA.ViewModels.SortFilter.Editing;
using PRIVARA.ViewModels.SortFilter.Shared;




namespace PRIVARA.ViewModels.SortFilter
{
    public class SortFilterContainerViewModel : DialogViewModel
    {
        #region Readonly Fields
        /// <summary>
        /// Source passed to every GetEditor call; its ItemData supplies _data.
        /// </summary>
        private readonly SortFilterDataProvider _dataProvider;
        private readonly ISortFilterData _data;
        private readonly DialogUtility _dialogUtility;
        #endregion

        #region Private Fields

        private ISortFilterEditor _editor;
        private ObservableCollection<SavedGroupViewModel> _savedItems;
        private ObservableCollection<MenuItemViewModel> _addMenuItems;
        /// <summary>
        /// Built once in LoadData and handed to every editor created here.
        /// </summary>
        private AvailableFieldsViewModel _fields;

        private string _deleteSavedItemToolTip;
        private string _savedItemHeaderLabel;
        /// <summary>
        /// Only pulsed by ForceRefresh, so it is false between calls.
        /// </summary>
        private bool _refreshSavedItems;
        /// <summary>
        /// Set only after the user approves a delete with the do-not-show option, and kept for the
        /// life of this dialog instance.
        /// </summary>
        private bool _doNotShowDeleteConfirmation;
        #endregion // Private Fields

        #region Constructors

        /// <summary>
        /// When addNew is true, itemId is ignored and a fresh item is created and selected.
        /// LoadData must run first so SavedItems exists for AddSavedItem and SetActiveItem, and the
        /// commands must exist before the menu is built inside InitializeCommands.
        /// </summary>
        public SortFilterContainerViewModel(SortFilterDataProvider data, int itemId, bool addNew = false)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            _dataProvider = data;
            _dialogUtility = new DialogUtility();
            _data = data.ItemData;

            LoadData();
            InitializeCommands();
            if (addNew)
                AddSavedItem();
            else
                SetActiveItem(itemId);
        }

        #endregion // Constructors

        #region Public Properties

        /// <summary>
        /// Any data that is not FilterData is treated as sorts, which picks the titles and menu
        /// text below.
        /// </summary>
        public bool IsFiltersDialog
        {
            get { return _data is FilterData; }
        }

        /// <summary>
        /// The menu items store references to the command objects, so this runs after the commands
        /// are assigned; calling it earlier would store null commands.
        /// </summary>
        private void CreateAddMenuItemsForRootModel()
        {
            AddMenuItemsForRootModel = new ObservableCollection<MenuItemViewModel>();
            var menu = new MenuItemViewModel
            {
                Command = AddSavedItemCommand,
                Description = IsFiltersDialog ? "Add New Filter" : "Add New Sort"
            };

            AddMenuItemsForRootModel.Add(menu);

            menu = new MenuItemViewModel
            {
                Command = CopySavedItemCommand,
                Description = IsFiltersDialog ? "Copy Selected Filter" : "Copy Selected Sort"
            };

            AddMenuItemsForRootModel.Add(menu);

        }

        public ObservableCollection<MenuItemViewModel> AddMenuItemsForRootModel { get; set; }

        public string AddSavedItemTitle
        {
            get
            {
                if (!IsFiltersDialog)
                    return "Add New Sort";

                
                    return "Add New Filter";

                
                
            }
        }


        public string CopySavedItemTitle
        {
            get
            {
                if (!IsFiltersDialog)
                    return "Duplicate Selected Sort";

                
                return "Duplicate Selected Filter";

                
                
            }
        }


        public ICommand AddSavedItemCommand { get; private set; }

        public ICommand CopySavedItemCommand { get; private set; }

        public ICommand DeleteSavedItemCommand { get; private set; }

        public ICommand CloseCommand { get; private set; }

        public bool SavedData { get; private set; }

        public SavedItemSearchStrategy SavedItemsSearchStrategy { get; private set; }

        public int ActiveItemId { get; private set; }

        #endregion // Public Properties

        #region Public Properties

        /// <summary>
        /// Swapping editors first unsubscribes the old one and clears its attribute events, so an
        /// abandoned editor can no longer trigger SaveAndUpdate. The new editor's dirty and
        /// completed-operation notifications are then routed to the handlers below.
        /// </summary>
        public ISortFilterEditor Editor
        {
            get { return _editor; }
            set
            {
                if (_editor != null)
                {
                    _editor.PropertyChanged -= OnEditorPropertyChanged;
                    _editor.OperationCompleted -= OnEditorOperationCompleted;
                    _editor.ClearAttributesEvents();
                }

                if (value != null)
                {
                    value.PropertyChanged += OnEditorPropertyChanged;
                    value.OperationCompleted += OnEditorOperationCompleted;
                }

                _editor = value;
                OnPropertyChanged("Editor");
            }
        }

        /// <summary>
        /// Handlers are removed from the old collection's items before replacement and added to the
        /// new one's, so replacing the collection never leaves items double-subscribed.
        /// </summary>
        public ObservableCollection<SavedGroupViewModel> SavedItems
        {
            get { return _savedItems; }
            set
            {
                DetachSavedItemEvents();
                _savedItems = value;
                OnPropertyChanged("SavedItems");
                AttachSavedItemEvents();
            }
        }


        public ObservableCollection<MenuItemViewModel> AddMenuItems
        {
            get { return _addMenuItems; }
            set
            {
                _addMenuItems = value;
                OnPropertyChanged("AddMenuItems");
            }
        }



        public string DeleteSavedItemToolTip
        {
            get { return _deleteSavedItemToolTip; }
            set
            {
                _deleteSavedItemToolTip = value;
                OnPropertyChanged("DeleteSavedItemToolTip");
            }
        }



        public string SavedItemHeaderLabel
        {
            get { return _savedItemHeaderLabel; }
            set
            {
                if (_savedItemHeaderLabel == value)
                    return;

                _savedItemHeaderLabel = value;
                OnPropertyChanged("SavedItemHeaderLabel");
            }
        }

        public bool RefreshSavedItems
        {
            get { return _refreshSavedItems; }
            set
            {
                if (_refreshSavedItems == value)
                    return;

                _refreshSavedItems = value;
                OnPropertyChanged("RefreshSavedItems");
            }
        }

        #endregion // Public Properties

        #region Public Methods

        private void AddSavedItemExecute()
        {
            AddSavedItem();
        }

        /// <summary>
        /// The copy source is the first active item across all groups; with none active the command
        /// does nothing.
        /// </summary>
        private void CopySavedItemExecute()
        {
            var item = SavedItems.SelectMany(group => group.SavedItems).FirstOrDefault(i => i.IsActive);
            if (item == null)
                return;

            CopySavedItem(item);
        }

        private bool CopySavedItemCanExecute()
        {
            return GetActiveItem() != null;
        }

        /// <summary>
        /// The ref flag receives the dialog's checkbox state, but it is stored only when the answer
        /// is neither No nor Cancel, so ticking the box and then declining keeps the prompt for
        /// next time.
        /// </summary>
        private void DeleteSavedItemExecute(SavedItemViewModel viewModel)
        {
            if (viewModel == null)
                return;

            if (!_doNotShowDeleteConfirmation)
            {
                bool doNotShow = _doNotShowDeleteConfirmation;
                string msg = String.Format(Resources.Properties.UIResources.SortDialogDeleteConfirmation,
                    viewModel.Label);

                var result = DialogService.Instance.ShowApprovedConfirmationDialog(msg,
                   Resources.Properties.UIResources.DialogConfirmationTitle, PrivaraMessageBoxButtons.YesNo,
                    ref doNotShow, PrivaraMessageBoxModes.Question);

                if (result == PrivaraDialogResults.No || result == PrivaraDialogResults.Cancel)
                    return;

                _doNotShowDeleteConfirmation = doNotShow;
            }

            DeleteSavedItem(viewModel);
        }

        /// <summary>
        /// Deletable only when not read-only and the level is Public or All, or the level is
        /// Private and the item is owned by the current user; any other protection level returns
        /// false.
        /// </summary>
        private bool DeleteSavedItemCanExecute(SavedItemViewModel viewModel)
        {
            if (viewModel == null)
                return false;

            return !viewModel.IsReadOnly &&
                   (viewModel.ProtectionLevel == ProtectionLevels.Public ||
                    viewModel.ProtectionLevel == ProtectionLevels.All ||
                    (viewModel.ProtectionLevel == ProtectionLevels.Private &&
                     viewModel.UserId == CurrentUser.CurrentUserId));
        }

        /// <summary>
        /// The final save also syncs protection levels across all items before the dialog result is
        /// set and the dialog closed.
        /// </summary>
        private void CloseExecute()
        {
            SaveAndUpdate(true);
            DialogResult = PrivaraDialogResults.Yes;
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        #endregion // Public Methods

        #region Overrides

        /// <summary>
        /// Unlike the Editor setter, this path detaches the editor without raising an Editor change
        /// notification.
        /// </summary>
        protected override void Dispose(bool native)
        {
            base.Dispose(native);
            DetachSavedItemEvents();
            SavedItems = null;

            if (_editor != null)
            {
                _editor.PropertyChanged -= OnEditorPropertyChanged;
                _editor.OperationCompleted -= OnEditorOperationCompleted;
                _editor.ClearAttributesEvents();
            }

            _editor = null;
        }

        #endregion // Overrides

        #region Event Handlers

        /// <summary>
        /// Re-entrancy depth counter: changes raised on saved items while the handler below is
        /// already running are ignored.
        /// </summary>
        private int selecting;

        private void OnSavedItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var savedViewModel = sender as SavedItemViewModel;
            if (savedViewModel == null || selecting > 0)
                return;

            selecting++;
            var items = SavedItems.SelectMany(group => group.SavedItems);

            // Only an item becoming active loads an editor; deactivation and other properties fall
            // through. Every exit path decrements selecting, so the guard is always released.
            if (e.PropertyName == "IsActive")
            {
                if (!savedViewModel.IsActive)
                {
                    selecting--;
                    return;
                }

                ActiveItemId = savedViewModel.Id;

                // A fresh editor is requested on each activation, and the list item's protection
                // level is copied onto it.
                var editor = _data.GetEditor(savedViewModel.Id, _dataProvider, _fields);
                Editor = editor;
                Editor.ProtectionLevel = savedViewModel.ProtectionLevel;

                // IsNew is consumed once: a just-added or copied item opens with its label in edit
                // mode, and later activations do not.
                if (savedViewModel.IsNew)
                {
                    savedViewModel.IsNew = false;
                    Editor.EditLabel = true; 
                }

            }

            selecting--;
        }

        private void OnEditorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var editor = sender as ISortFilterEditor;

            // For an editor at the PRIVARA protection level, an edited label does not rename the
            // item. Instead the active item is copied under that label, and the save path is
            // skipped.
            if (editor is SortFilterEditorBase &&
                (editor as SortFilterEditorBase).ProtectionLevel == ProtectionLevels.PRIVARA &&
                e.PropertyName == "EditedPRIVARALabel")
            {
                var savedViewModel =
                    SavedItems.SelectMany(group => group.SavedItems).FirstOrDefault(item => item.IsActive);
                if (savedViewModel == null)
                    return;

                CopySavedItem(savedViewModel, (editor as SortFilterEditorBase).EditedPRIVARALabel);
                return;
            }

            // Saves happen only for a dirty-flag change on a dirty editor with no operation
            // running; while an operation is in progress, the save is left to OperationCompleted.
            if (e.PropertyName != IsDirtyPropertyName)
                return;

            if (editor == null || !editor.IsDirty || editor.OperationInProgress)
                return;

            SaveAndUpdate();
        }

        /// <summary>
        /// Completes the saves that OnEditorPropertyChanged defers, once the editor's operation
        /// ends and the editor is still dirty.
        /// </summary>
        private void OnEditorOperationCompleted(object sender, EventArgs e)
        {
            var editor = sender as ISortFilterEditor;
            if (editor == null || !editor.IsDirty || editor.OperationInProgress)
                return;

            SaveAndUpdate();
        }

        #endregion // Event Handlers
        
        /// <summary>
        /// Copy is enabled only while an active item exists; delete is checked per item passed as
        /// the command parameter.
        /// </summary>
        private void InitializeCommands()
        {
            AddSavedItemCommand = new DelegateCommand(AddSavedItemExecute);
            CopySavedItemCommand = new DelegateCommand(CopySavedItemExecute, CopySavedItemCanExecute);
            DeleteSavedItemCommand = new DelegateCommand<SavedItemViewModel>(DeleteSavedItemExecute,
                DeleteSavedItemCanExecute);
            CloseCommand = new DelegateCommand(CloseExecute);
            

            CreateAddMenuItemsForRootModel();
        }

        private void LoadData()
        {
            _fields = new AvailableFieldsViewModel(_data);
            _fields.Initialize();

            SavedItems = LoadSavedItems();

            SavedItemsSearchStrategy = new SavedItemSearchStrategy();
        }

        private ObservableCollection<SavedGroupViewModel> LoadSavedItems()
        {
            return new ObservableCollection<SavedGroupViewModel>(_data.GetSavedItems());

        }

        /// <summary>
        /// Example of the regrouping: the active item sits in group "A", its editor now names group
        /// "C", and no "C" group exists. A new "C" group is added, the groups are re-sorted by
        /// label, and the item moves from "A" to "C", with "C" expanded.
        /// </summary>
        private void SaveAndUpdate(bool finalSave = false)
        {
            var savedItemsOfGroups = SavedItems.SelectMany(group => group.SavedItems).ToList();

            // On final save, bring each item's model protection level in line with the saved item
            if (finalSave)
            {
                // Only the active editor is reused, to keep its unsaved changes, and it is saved
                // below with the normal path. Every other item gets a freshly loaded editor, which
                // is saved at once if its level differs and then has its attribute events cleared.
                foreach (var savedItem in savedItemsOfGroups)
                {
                    var activatedEditorFlag = false;
                    ISortFilterEditor activatedEditor = null;
                    // Get editor from active group instead of database to ensure unsaved changes are not lost
                    if (Editor != null && savedItem.Id == Editor.Id)
                    {
                        activatedEditor = Editor;
                        activatedEditorFlag = true;
                    }
                    else
                    {
                        activatedEditor = _data.GetEditor(savedItem.Id, _dataProvider, _fields);
                    }

                    if (activatedEditor != null)
                    {
                        if (activatedEditor.ModelProtectionLevel != savedItem.ProtectionLevel)
                        {
                            activatedEditor.ModelProtectionLevel = savedItem.ProtectionLevel;

                            if (!activatedEditorFlag)
                                _data.SaveItem(activatedEditor);
                        }

                        if (!activatedEditorFlag)
                            activatedEditor.ClearAttributesEvents();
                    }
                }
            }

            // Check if active item exists
            var currentItem = savedItemsOfGroups.FirstOrDefault(item => item.Id == ActiveItemId);

            // SavedData becomes true on every call, whether or not an editor exists. The active
            // item was looked up by ActiveItemId before the save.
            SavedData = true;

            if (Editor != null)
            {
                // The id returned by SaveItem replaces both the item's Id and ActiveItemId, so
                // later lookups by ActiveItemId keep matching. After ClearDirty, the dirty handler
                // returns early because IsDirty is false.
                int id = _data.SaveItem(Editor);
                Editor.ClearDirty();

                if (currentItem != null)
                {
                    currentItem.Label = Editor.ModelLabel;
                    currentItem.GroupLabel = Editor.SelectedGroup;
                    currentItem.ProtectionLevel = Editor.ProtectionLevel;

                    currentItem.Id = id;
                    ActiveItemId = id;
                }
            }

            if (currentItem == null)
                return;

            // currentGroup is found before any collection is replaced; the same group objects
            // carry over into the re-sorted collection.
            var currentGroup = SavedItems.FirstOrDefault(group => group.SavedItems.Contains(currentItem));
            if (currentGroup == null)
                return;

            var destinationGroup = SavedItems.FirstOrDefault(group => group.Label == currentItem.GroupLabel);
            if (destinationGroup == null)
            {
                destinationGroup = new SavedGroupViewModel
                {
                    Label = currentItem.GroupLabel,
                    SavedItems = new ObservableCollection<SavedItemViewModel>()
                };

                SavedItems.Add(destinationGroup);

                // Replacing the collection goes through the setter, which re-subscribes every
                // item.
                SavedItems = new ObservableCollection<SavedGroupViewModel>(SavedItems.OrderBy(group => group.Label));
                destinationGroup.IsExpanded = true;
            }

            // Groups are compared by label, so an unchanged group label leaves the item in place
            // and only re-sorts it.
            if (currentGroup.Label != destinationGroup.Label)
            {
                currentGroup.SavedItems.Remove(currentItem);
                destinationGroup.SavedItems.Add(currentItem);
                destinationGroup.SavedItems = new ObservableCollection<SavedItemViewModel>(
                    destinationGroup.SavedItems.OrderBy(item => item.Label));
                destinationGroup.IsExpanded = true;
            }

            destinationGroup.SortItemsByLabel();
        }

        /// <summary>
        /// The new item is flagged IsNew so that activation opens its label for editing; it goes
        /// into the group named by its GroupLabel and is then selected.
        /// </summary>
        private void AddSavedItem()
        {
            var newItem = _data.AddNewItem();
            newItem.IsNew = true;
            InsertItemIntoGroup(newItem);
            SetActiveItem(newItem.Id);
        }

        /// <summary>
        /// newLabel is passed to CopyItem as given; the PRIVARA label path supplies the edited
        /// label here.
        /// </summary>
        private void CopySavedItem(SavedItemViewModel savedItem, string newLabel = "")
        {
            if (savedItem == null)
                throw new ArgumentNullException("savedItem");

            var newItem = _data.CopyItem(savedItem.Id, newLabel);
            newItem.IsNew = true;
            InsertItemIntoGroup(newItem);
            SetActiveItem(newItem.Id);
        }

        private void DeleteSavedItem(SavedItemViewModel savedItem)
        {
            if (savedItem == null)
                throw new ArgumentNullException("savedItem");

            // An item found in no group is left untouched, and the store is not called.
            var group = SavedItems.FirstOrDefault(grp => grp.SavedItems.Contains(savedItem));
            if (group == null)
                return;

            int index = group.SavedItems.IndexOf(savedItem);
            _data.DeleteItem(savedItem.Id);
            group.SavedItems.Remove(savedItem);

            // Another item is selected only if the deleted item was being edited and the group
            // still has items. Deleting index 0 selects the new index 0; deleting index 3 selects
            // index 2.
            if (Editor != null && Editor.Id == savedItem.Id && group.SavedItems.Count > 0)
            {
                int candidate = index == 0 ? 0 : index - 1;
                SetActiveItem(group.SavedItems[candidate].Id);
            }

            ForceRefresh();
        }

        /// <summary>
        /// Setting true then false raises two change notifications and leaves the flag false.
        /// </summary>
        private void ForceRefresh()
        {
            RefreshSavedItems = true;
            RefreshSavedItems = false;
        }

        /// <summary>
        /// Every item with the id is selected and its group expanded; an unknown id changes
        /// nothing.
        /// </summary>
        public void SetActiveItem(int id)
        {
            foreach (var group in SavedItems)
            {
                foreach (var item in group.SavedItems.Where(item => item.Id == id))
                {
                    item.IsSelected = true;
                    group.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// An item whose GroupLabel matches no existing group is not inserted. Otherwise the
        /// group's list is rebuilt sorted by label, with handlers detached before the replacement
        /// and attached afterwards to all items, including the new one.
        /// </summary>
        private void InsertItemIntoGroup(SavedItemViewModel savedItem)
        {
            if (savedItem == null)
                throw new ArgumentNullException("savedItem");

            var group = SavedItems.FirstOrDefault(grp => grp.Label == savedItem.GroupLabel);
            if (group == null)
                return;

            DetachSavedItemEvents();
            List<SavedItemViewModel> items = group.SavedItems.ToList();
            items.Add(savedItem);
            var sorted = items.OrderBy(item => item.Label);
            group.SavedItems = new ObservableCollection<SavedItemViewModel>(sorted);
            AttachSavedItemEvents();
        }

        #region Helpers

        /// <summary>
        /// Returns null for a missing or empty collection, which keeps the copy command disabled.
        /// </summary>
        private SavedItemViewModel GetActiveItem()
        {
            if (SavedItems == null || SavedItems.Count == 0) return null;

            return SavedItems.SelectMany(group => group.SavedItems).FirstOrDefault(i => i.IsActive);
        }

        /// <summary>
        /// Subscribes OnSavedItemPropertyChanged on every item of every group; paired with
        /// DetachSavedItemEvents around each collection replacement.
        /// </summary>
        private void AttachSavedItemEvents()
        {
            if (SavedItems == null || SavedItems.Count == 0) return;
            foreach (var group in SavedItems)
                foreach (var item in group.SavedItems)
                    item.PropertyChanged += OnSavedItemPropertyChanged;
        }

        private void DetachSavedItemEvents()
        {
            if (SavedItems == null || SavedItems.Count == 0) return;
            foreach (var group in SavedItems)
                foreach (var item in group.SavedItems)
                    item.PropertyChanged -= OnSavedItemPropertyChanged;
        }

        #endregion // Helpers

        private string _watermarkString;

        /// <summary>
        /// Raises a change notification on every set, even for an unchanged value, unlike
        /// SavedItemHeaderLabel.
        /// </summary>
        public string WatermarkString
        {
            get => _watermarkString;
            set
            {
                _watermarkString = value;
                OnPropertyChanged("WatermarkString");
            }
        }
    }
}
