/*
 * Base view model for editors of sort and filter definitions: it holds the shared data provider
 * and available fields, keeps the definition's label unique, cycles its protection level through a
 * command, decides whether the current user may edit it, and brackets operations with an
 * in-progress flag and a completion event. Derived editors supply the id, owner, protection levels
 * and label storage through the abstract members.
 */
#region USING DIRECTIVES

using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.ViewModels.SortFilter.Contracts;
using PRIVARA.ViewModels.SortFilter.Data;
using PRIVARA.ViewModels.SortFilter.Shared;
using PRIVARA.Constants;

#endregion

// ReSharper disable once CheckNamespace
namespace PRIVARA.ViewModels.SortFilter.Editing
{
    public abstract class SortFilterEditorBase : PhdBaseViewModel, ISortFilterEditor
    {
        #region PROTECTED METHODS


        protected void OnOperationCompleted()
        {
            // The null-conditional call means nothing happens when no handler is subscribed.
            OperationCompleted?.Invoke(this, new EventArgs());
        }

        protected void StartOperation()
        {
            OperationInProgress = true;
        }

        /// <summary>
        /// The flag is cleared before OperationCompleted is raised, so handlers already see
        /// OperationInProgress as false.
        /// </summary>
        protected void EndOperation()
        {
            OperationInProgress = false;
            OnOperationCompleted();
        }

        #endregion

        #region CYCLE ACCESS COMMAND

        /// <summary>
        /// Steps Public to Private to All, then from All back to Private when the definition
        /// started Private (so it never reaches Public) or to Public otherwise; any other level,
        /// such as PRIVARA, is left unchanged.
        /// </summary>
        private void CycleAccessExecute()
        {
            switch (ProtectionLevel)
            {
                case ProtectionLevels.Public:
                    ProtectionLevel = ProtectionLevels.Private;
                    break;

                case ProtectionLevels.Private:
                    ProtectionLevel = ProtectionLevels.All;
                    break;

                case ProtectionLevels.All:
                    if (InitialProtection == ProtectionLevels.Private)
                        ProtectionLevel = ProtectionLevels.Private;
                    else
                        ProtectionLevel = ProtectionLevels.Public;
                    break;

            }
        }

        /// <summary>
        /// Shares CanChangeAccessType, so the command is disabled when the definition is
        /// DoNotDelete or the user's privileges lock the protection level.
        /// </summary>
        private bool CycleAccessCanExecute()
        {
            return CanChangeAccessType;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Asks the item data whether the label is unique for the item with this id.
        /// </summary>
        private bool LabelIsValid(string label, int id)
        {
            return Data.ItemData.IsLabelUnique(id, label);
        }

        private string GenerateUniqueLabel(string value)
        {
            return Data.ItemData.GetUniqueLabel(value);
        }

        #endregion

        #region PROPERTIES

        // ReSharper disable InconsistentNaming

        protected readonly SortFilterDataProvider Data;
        private ObservableCollection<string> _groups;
        private bool _editLabel;
        private string _editedPRIVARALabel;

        // ReSharper restore InconsistentNaming

        public abstract int Id { get; }

        public abstract int UserId { get; }

        public abstract ProtectionLevels InitialProtection { get; set; }

        public abstract ProtectionLevels ProtectionLevel { get; set; }

        public abstract ProtectionLevels ModelProtectionLevel { get; set; }

        public abstract bool DoNotDelete { get; }

        /// <summary>
        /// Changed only by StartOperation and EndOperation.
        /// </summary>
        public bool OperationInProgress { get; private set; }

        /// <summary>
        /// Assigned by derived editors; the base constructor creates only CycleAccessCommand.
        /// </summary>
        public ICommand AddFieldCommand { get; protected set; }

        public ICommand CycleAccessCommand { get; private set; }

        /// <value>The enabled state of the Protection Level according to the current User's privileges</value>
        public bool ProtectionLevelIsLocked { get; protected set; }

        /// <summary>
        /// A DoNotDelete or PRIVARA-level definition is never editable. Otherwise, since &amp;&amp;
        /// binds tighter than ||, an All-level definition is editable by anyone, while Public and
        /// Private ones are editable only by their owner; for example, a Public definition with
        /// UserId 7 is editable only when CurrentUserId is 7.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                if (DoNotDelete || ProtectionLevel == ProtectionLevels.PRIVARA)
                    return false;

                return ProtectionLevel == ProtectionLevels.All
                    || ProtectionLevel == ProtectionLevels.Public && UserId == CurrentUser.CurrentUserId
                    || ProtectionLevel == ProtectionLevels.Private && UserId == CurrentUser.CurrentUserId;
            }
        }

        public AvailableFieldsViewModel Fields { get; private set; }

        public string AvailableFieldsHeader => Resources.Properties.UIResources.SortFilterAvailableFieldsHeader;

        public string AttributesHeader => Resources.Properties.UIResources.SortFilterAttributesHeader;

        public abstract string ModelLabel { get; protected set; }

        public ObservableCollection<string> Groups
        {
            get => _groups;
            set { _groups = value;
                OnPropertyChanged(nameof(Groups));
            }
        }

        public string Label
        {
            get => ModelLabel;
            set
            {
                if (ModelLabel == value) return;

                // A non-blank label already in use is swapped for one from GenerateUniqueLabel, so
                // the stored label stays unique; blank values skip this check.
                if (!LabelIsValid(value, Id) && !string.IsNullOrWhiteSpace(value))
                    value = GenerateUniqueLabel(value);

                // Blank or null values are not stored, but they still raise the Label change and
                // mark the editor dirty below, so a bound view re-reads the unchanged ModelLabel.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // A Removed definition keeps its model label; the edit goes to
                    // EditedPRIVARALabel instead.
                    if (ProtectionLevel == ProtectionLevels.PRIVARA)
                        EditedPRIVARALabel = value;
                    else
                        ModelLabel = value;
                }

                // At the PRIVARA level the setter stops here, so no Label change notice and no
                // SetDirty follow; only EditedPRIVARALabel raises its own notice.
                if (ProtectionLevel == ProtectionLevels.PRIVARA)
                    return;

                OnPropertyChanged(nameof(Label));
                SetDirty();
            }
        }

        public string EditedPRIVARALabel
        {
            get => _editedPRIVARALabel;
            set { _editedPRIVARALabel = value;
                OnPropertyChanged(nameof(EditedPRIVARALabel));
            }
        }

        public bool EditLabel
        {
            get => _editLabel;
            set { _editLabel = value;
                OnPropertyChanged(nameof(EditLabel));
            }
        }

        public abstract string SelectedGroup { get; set; }


        /// <summary>
        /// Serves as the CanExecute of CycleAccessCommand.
        /// </summary>
        public bool CanChangeAccessType => !DoNotDelete && !ProtectionLevelIsLocked;

        #endregion

        #region EVENTS

        public event EventHandler OperationCompleted;

        #endregion

        #region INSTANTIATION

        /// <summary>
        /// Data must be assigned first because the group labels are read from it; they are copied
        /// into a new collection once, at construction.
        /// </summary>
        protected SortFilterEditorBase(SortFilterDataProvider data, AvailableFieldsViewModel fields)
        {
            Data = data;
            Groups = new ObservableCollection<string>(Data.GroupData.GetGroupLabels());
            Fields = fields;

            InitializeCommands();
        }

        private void InitializeCommands()
        {
            CycleAccessCommand = new DelegateCommand(CycleAccessExecute, CycleAccessCanExecute);
        }

        /// <summary>Validate Attributes affected by changes to Model properties</summary>
        /// <remarks>Overridden by <see cref="SortEditorViewModel"/> and <see cref="FilterEditorViewModel"/></remarks>
        public abstract void ValidateAttributes();

        /// <summary>Unsubscribes from attribute events in case the Attributes have not been cleared individually.</summary>
        /// <remarks>Overridden by <see cref="SortEditorViewModel"/> and <see cref="FilterEditorViewModel"/></remarks>
        public abstract void ClearAttributesEvents();

        /// <remarks>Used solely to avoid two Group Label enumerations for ComboBoxes</remarks>
        protected bool AttributesCleared;

        #endregion
    }
}
