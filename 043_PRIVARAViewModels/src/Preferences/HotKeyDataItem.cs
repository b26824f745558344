using PRIVARA.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.Preferences
{
    /// <summary>
    /// One shortcut row with three layers of keys: the fixed defaults (Keys, ControlKey, ShiftKey),
    /// the saved user override (KeyOverride and its flags) and the uncommitted edit (KeyEdit and
    /// its flags). Save and Revert move values between the edit layer and the override layer, and
    /// the defaults never change after construction.
    /// </summary>
    public class HotKeyDataItem : NotifiableDataViewModel
    {
        #region Members

        private string _configurationOverride;
        private List<Key> _keyEdit;
        private string _keyEditString;
        private bool _controlKeyEdit;
        private bool _shiftKeyEdit;
        private string _label;
        private string _description;
        private string _error;
        private bool _isMissing;
        #endregion

        #region Standard Key Properties
        /// <summary>
        /// The first key is required and up to two more may follow. DefaultConfiguration is
        /// computed once from these here, so anything that compares against it later sees the
        /// constructor values.
        /// </summary>
        public HotKeyDataItem(HotKeyParentDataItem parent, string id, string label, string description, Key key1, Key? key2 = null, Key? key3 = null, bool control = false, bool shift = false, bool isReadOnly = false, bool isUniversalContext = true, bool isDynamic = false)
        {
            Id = id;
            Parent = parent;
            Label = label;
            Description = description;
            Keys = new List<Key>();
            Keys.Add(key1);
            if (key2.HasValue)
            {
                Keys.Add(key2.Value);
            }
            if (key3.HasValue)
            {
                Keys.Add(key3.Value);
            }
            ControlKey = control;
            ShiftKey = shift;
            EditKeyString = string.Empty;
            IsReadOnly = isReadOnly;
            IsDynamic = isDynamic;
            IsUniversalContext = isUniversalContext;
            ClearCommand = new DelegateCommand(OnClearEdit);
            // This must come after Keys, ControlKey and ShiftKey are set, because the string is
            // built from them.
            DefaultConfiguration = CustomizeKeysViewModel.HotKeysToString(Keys, ControlKey, ShiftKey);
        }

        /// <summary>
        /// Label of the shortcut to display in the main screen
        /// </summary>
        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                OnPropertyChanged(nameof(Label));
            }
        }

        /// <summary>
        /// Description of the shortcut to display in the main screen
        /// </summary>
        public string Description
        {
            get
            {
                // While a conflict error is set, the error text replaces the description. The
                // Error setter raises Description so the bound text switches both ways.
                if(HasError)
                {
                    return Error;
                }
                else
                {
                    return _description;
                }
            }
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// Parent group of this item
        /// </summary>
        public HotKeyParentDataItem Parent { get; }

        /// <summary>
        /// Id for this key, typically a path for the related command or action
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Initial configuration
        /// </summary>
        public List<Key> Keys { get; }

        /// <summary>
        /// True if this hotkey string requires the CONTROL key
        /// </summary>
        public bool ControlKey { get; }


        /// <summary>
        /// True if this hotkey string requires the SHIFT key
        /// </summary>
        public bool ShiftKey { get; }
        #endregion

        #region Editable Key Properties - Runtime Use

        /// <summary>
        /// Indicates if the configuration for this item is overridden by user settings
        /// </summary>
        public bool IsOverridden
        {
            get
            {
                // A non-null but empty list counts as not overridden. AddOverride never stores an
                // empty list, because an empty configuration goes through ClearOverride instead.
                return KeyOverride != null && KeyOverride.Any();
            }
        }

        /// <summary>
        /// Indicates if the configuration has been modified in the edit fields
        /// </summary>
        public bool IsEditModified
        {
            get
            {
                // With no override, any non-empty edit counts as a change, even when it equals the
                // defaults. With an override, the edit is compared key by key and in order, so A,B
                // and B,A differ.
                if (HasValidKeys)
                {
                    // Any edit would be a change
                    if (IsOverridden == false)
                    {
                        return true;
                    }
                    else
                    {
                        if (ControlKeyEdit != ControlKeyOverride ||
                            ShiftKeyEdit != ShiftKeyOverride)
                        {
                            return true;
                        }

                        if (KeyEdit.Count != KeyOverride.Count)
                        {
                            return true;
                        }
                        for (int j = 0; j < KeyEdit.Count; j++)
                        {
                            if (KeyEdit[j] != KeyOverride[j])
                            {
                                return true;
                            }
                        }
                    }
                }
                else if (IsOverridden == true)
                {
                    return true;
                }
                return false;
            }
        }

        public List<Key> KeyOverride { get; private set; }

        public bool ControlKeyOverride { get; private set; }

        public bool ShiftKeyOverride { get; private set; }

        #endregion

        #region Keys

        /// <summary>
        /// the current keys
        /// </summary>
        public List<Key> KeyEdit
        {
            get
            {
                return _keyEdit;
            }
            set
            {
                // The comparison is by reference. Passing the same list instance back in is a
                // no-op, and so is assigning null while the field is already null.
                if (_keyEdit != value)
                {
                    if (_keyEdit == null)
                    {
                        // Values are copied into an owned list rather than keeping the caller's
                        // list. InitializeEditValues passes KeyOverride, so editing must never
                        // mutate the override.
                        _keyEdit = new List<Key>();
                    }
                    else
                    {
                        _keyEdit.Clear();
                    }
                    if (value != null && value.Any())
                    {
                        foreach (Key k in value)
                        {
                            _keyEdit.Add(k);
                        }
                    }
                    UpdateEditString();
                    // An empty edit ends up as null, never as an empty list. This relies on
                    // UpdateEditString yielding empty whenever HasValidKeys is false, assuming
                    // HotKeysToString returns text for non-empty keys.
                    if (string.IsNullOrEmpty(EditKeyString))
                    {
                        // no keys to show, so clear the edit list
                        _keyEdit = null;
                    }
                    OnPropertyChanged(nameof(KeyEdit));
                    RaisePropertyChanged(nameof(HasValidKeys));
                    RaisePropertyChanged(nameof(IsEditModified));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating if the edit key list has any values.  Returns false for null or an empty list
        /// </summary>
        public bool HasValidKeys
        {
            get { return _keyEdit != null && _keyEdit.Any(); }
        }

        /// <summary>
        /// the current keys
        /// </summary>
        public string EditKeyString
        {
            // A read-only item always shows the fixed text, whatever edit is stored.
            // ClearButtonVisibility relies on this.
            get
            {
                if (IsReadOnly)
                {
                    return "Read-Only";
                }
                else
                {
                    return _keyEditString;
                }
            }
            private set
            {
                _keyEditString = value;
                OnPropertyChanged(nameof(EditKeyString));
                RaisePropertyChanged(nameof(ClearButtonVisibility));
            }
        }

        /// <summary>
        /// If true, the hotkey is from an indexed source and the hotkey can not be changed by the user
        /// </summary>
        public bool IsReadOnly { get; }

        public string ParentId
        {
            get
            {
                if (Parent == null)
                {
                    return string.Empty;
                }
                else
                {
                    return Parent.Id;
                }
            }
        }

        /// <summary>
        /// True if the shortcut is based on a dynamic formula and is indexed to an item list
        /// </summary>
        public bool IsDynamic { get; set; }


        /// <summary>
        /// True if the shortcut command is available anywhere in the current context or just in a this tab context only
        /// </summary>
        public bool IsUniversalContext { get; set; }

        /// <summary>
        /// Determines if the clear button is visible based on the text in the edit string
        /// </summary>
        /// <returns></returns>
        public Visibility ClearButtonVisibility
        {
            get
            {
                // Defer to the edit key string - it's already cleared if there are no keys and it accounts for readonly flags
                if (!string.IsNullOrEmpty(EditKeyString) && !IsReadOnly)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Nullify the current edit string
        /// </summary>
        public System.Windows.Input.ICommand ClearCommand { get; }

        /// <summary>
        /// True if the control key should be included with the current edit key set when saved
        /// </summary>
        public bool ControlKeyEdit
        {
            get { return _controlKeyEdit; }
            set
            {
                // The modifier flags only reformat the edit string. They do not raise
                // IsEditModified, so a binding to it refreshes only when KeyEdit changes.
                _controlKeyEdit = value;
                UpdateEditString();
                OnPropertyChanged(nameof(ControlKeyEdit));
            }
        }

        /// <summary>
        /// True if the shift key should be included with the current edit key set when saved
        /// </summary>
        public bool ShiftKeyEdit
        {
            get { return _shiftKeyEdit; }
            set
            {
                _shiftKeyEdit = value;
                UpdateEditString();
                OnPropertyChanged(nameof(ShiftKeyEdit));
            }
        }

        #endregion

        #region Overrideable Configuration

        /// <summary>
        /// The string representation of the default configuration if there is no user override
        /// </summary>
        public string DefaultConfiguration { get; }

        /// <summary>
        /// The string representation of the user override if set or the default configuration if not
        /// </summary>
        public string ConfigurationOverride
        {
            get
            {
                // A null or empty stored override falls back to the default, so this getter never
                // reports "no configuration".
                if (string.IsNullOrEmpty(_configurationOverride))
                {
                    return DefaultConfiguration;
                }
                else
                {
                    return _configurationOverride;
                }
            }
            private set
            {
                _configurationOverride = value;
                OnPropertyChanged(nameof(ConfigurationOverride));
                RaisePropertyChanged(nameof(IsOverridden));
            }
        }

        #endregion

        #region Sort Properties


        /// <summary>
        /// A sortable form of the keys in this hotkey item for sorting by KEY rather than LABEL
        /// </summary>
        public string GetHotKeySortString
        {
            get
            {
                try
                {
                    string sortKey = string.Empty;
                    // The sort string puts the key names first and the modifier suffixes after
                    // them, so items sort by key before modifiers. Items whose keys format to
                    // blank get an empty string, and no modifier suffix is added for them. Any
                    // exception during formatting also gives an empty string, so those items sort
                    // first in ascending order.
                    foreach (Key k in Keys)
                    {
                        sortKey += CustomizeKeysViewModel.HotKeyToString((k));
                    }
                    if (string.IsNullOrWhiteSpace(sortKey))
                    {
                        return string.Empty;
                    }

                    if (ControlKey)
                    {
                        sortKey += UIResources.KeyOptionsControlKey;
                    }
                    if (ShiftKey)
                    {
                        sortKey += UIResources.KeyOptionsShiftKey;
                    }
                    return sortKey;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }
        #endregion

        #region Conflict Tips


        public bool IsMissing
        {
            get { return _isMissing; }
            set
            {
                _isMissing = value;
                OnPropertyChanged(nameof(IsMissing));
            }
        }

        public bool HasError
        {
            get { return !string.IsNullOrEmpty(Error); }
        }

        #endregion

        #region Provider Methods

        private void OnClearEdit()
        {
            ClearEdit();
            // Clearing through the command also leaves edit mode on the shared view model and
            // re-runs validation. Calling ClearEdit directly does neither.
            CustomizeKeysViewModel.Instance.EditModeHotKeyItem = null;
            CustomizeKeysViewModel.Instance.Validate(false);
        }


        /// <summary>
        /// Copies the specified keys into the current instance's edit fields
        /// </summary>
        /// <param name="copyKeys"></param>
        public void Copy(List<Key> copyKeys, bool controlDown, bool shiftDown)
        {
            // An empty list leaves the current edit and modifiers untouched. A null list throws,
            // because Any is called on it.
            if (copyKeys.Any() == false)
            {
                return;
            }
            // Keys are written into the backing field directly, without the KeyEdit setter. No
            // KeyEdit, HasValidKeys or IsEditModified change is raised here. The edit string is
            // refreshed only by the modifier setters below, so they must stay after the key copy.
            if (_keyEdit == null)
            {
                _keyEdit = new List<Key>();
            }
            else
            {
                _keyEdit.Clear();
            }
            foreach (Key x in copyKeys)
            {
                _keyEdit.Add(x);
            }
            ControlKeyEdit = controlDown;
            ShiftKeyEdit = shiftDown;
        }


        /// <summary>
        /// Override the configuration for the shortcut 
        /// </summary>
        /// <param name="keys"></param>
        /// <param name="controlDown"></param>
        /// <param name="shiftDown"></param>
        public void AddOverride(List<Key> keys, bool controlDown, bool shiftDown)
        {
            string newConfig = CustomizeKeysViewModel.HotKeysToString(keys, controlDown, shiftDown);
            //   Clear out the overrides if the new configuration matches the default
            if (string.IsNullOrEmpty(newConfig) || newConfig == DefaultConfiguration)
            {
                ClearOverride();
            }
            else
            {
                //   Add scoped configuration to the override
                if (KeyOverride == null)
                {
                    KeyOverride = new List<Key>();
                }
                else
                {
                    KeyOverride.Clear();
                }
                // A null key list with modifiers can still reach this point if HotKeysToString
                // returns text for it. KeyOverride would then be empty and IsOverridden would stay
                // false.
                if (keys != null)
                {
                    foreach (Key k in keys)
                    {
                        KeyOverride.Add(k);
                    }
                }
                ControlKeyOverride = controlDown;
                ShiftKeyOverride = shiftDown;
                // This is set last, so the IsOverridden change it raises sees the new key list.
                ConfigurationOverride = newConfig;
            }
        }

        /// <summary>
        /// Clear the shortcut override
        /// </summary>
        public void ClearOverride()
        {
            KeyOverride = null;
            ControlKeyOverride = false;
            ShiftKeyOverride = false;
            // A null value makes ConfigurationOverride report DefaultConfiguration again.
            ConfigurationOverride = null;

        }

        /// <summary>
        /// Update the edit keys to reflect the same configuration as the current runtime keys
        /// </summary>
        public void InitializeEditValues()
        {
            if (IsOverridden)
            {
                // The modifiers are set before KeyEdit so that the KeyEdit setter builds the edit
                // string and raises IsEditModified with the final flags.
                ControlKeyEdit = ControlKeyOverride;
                ShiftKeyEdit = ShiftKeyOverride;
                KeyEdit = KeyOverride;
            }
            else
            {
                ClearEdit();
            }
        }

        /// <summary>
        /// Revert any changes in the current keyset and edit values
        /// </summary>
        public void Revert(bool clearOverride = false)
        {
            // Revert with no unsaved change, or with clearOverride set, empties the edit fields.
            // Otherwise the edit is reset to the saved override, or emptied when there is none.
            if (clearOverride || IsEditModified == false)
            {
                ClearEdit();
            }
            else
            {
                InitializeEditValues();
            }
        }

        /// <summary>
        /// Save edits for the current shortcut
        /// </summary>
        public void Save()
        {
            // An unchanged edit is not saved, so saving without edits keeps the existing override.
            // The edit fields are always cleared afterwards.
            if (IsEditModified)
            {
                if (HasValidKeys)
                {
                    AddOverride(KeyEdit, ControlKeyEdit, ShiftKeyEdit);
                }
                else
                {
                    ClearOverride();
                }
            }
            ClearEdit();
        }


        /// <summary>
        /// Generates a string that represents the edited keys entered in edit mode
        /// </summary>
        /// <returns></returns>
        public string GetEditKeyConfiguration()
        {
            if (HasValidKeys == false)
            {
                return string.Empty;
            }
            return CustomizeKeysViewModel.HotKeysToString(KeyEdit, ControlKeyEdit, ShiftKeyEdit);
        }



        #endregion

        #region ERROR - CONFLICT TOOLTIPS
        public void ClearError()
        {
            SetError(null);
        }

        public void SetError(string error)
        {
            Error = error;
        }

        public string Error
        {
            get { return _error; }
            set
            {
                _error = value;
                OnPropertyChanged(nameof(Error));
                RaisePropertyChanged(nameof(HasError));
                RaisePropertyChanged(nameof(Description));
            }
        }

        #endregion 

        #region INTERNAL - Private Members
        private void UpdateEditString()
        {
            //   Update the edit string
            if (HasValidKeys)
            {
                EditKeyString = CustomizeKeysViewModel.HotKeysToString(KeyEdit, ControlKeyEdit, ShiftKeyEdit);
            }
            else
            {
                EditKeyString = string.Empty;
            }
        }

        #region Edit Members / Methods
        /// <summary>
        /// Clear all the edit values
        /// </summary>
        public void ClearEdit()
        {
            // The modifiers are cleared before KeyEdit is set to null, so the final
            // UpdateEditString runs with all three already reset.
            ControlKeyEdit = false;
            ShiftKeyEdit = false;
            KeyEdit = null;
            ClearError();
        }

        #endregion

        #endregion

    }
}
