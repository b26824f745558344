/*
 * Models one node in a tree of ribbon key tips, tied to a FrameworkElement, with a default KeyTip,
 * an optional KeyTipOverride and a KeyTipEdit buffer for text being typed. InitializeEditValues
 * loads the override into the buffer, Save turns the buffer into an override, and Revert or
 * ClearEdit discards it, while Error holds an error text alongside. SortChildren orders each level
 * by label or default key tip and recurses down the tree.
 */
using PRIVARA.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PRIVARA.ViewModels.Preferences
{
    public class KeyTipDataItem : NotifiableDataViewModel
    {

        /// <summary>
        /// Holds the children in their original order; Children is replaced by a sorted copy of it
        /// whenever a non-null sort order is applied.
        /// </summary>
        private List<KeyTipDataItem> _unsortedChildren;
        private bool? _sortOrder;
        private bool _sortByLabel;
        private string _keyTipEdit;
        private bool _isExpanded;
        private string _error;
        #region Properties

        /// <summary>
        /// Label of the shortcut to display in the main screen
        /// </summary>
        public string Label { get; }


        public string Name
        {
            get
            {
                if (Element != null)
                {
                    return Element.Name;
                }
                else
                {
                    return string.Empty;
                }
            }
        }


        /// <summary>
        /// Id for this key, typically a path for the related command or action
        /// </summary>
        public string Id { get; }

        public List<KeyTipDataItem> Children { get; private set; }

        public bool HasChildren
        {
            get
            {
                return Children != null && Children.Any();
            }
        }


        public KeyTipDataItem Parent { get; }


        public bool IsOverridden
        {
            get
            {
                // Null and empty both count as no override.
                return string.IsNullOrEmpty(KeyTipOverride) == false;
            }
        }

        public bool IsEditModified
        {
            get
            {
                // Ordinal comparison of the buffer, which reads as empty rather than null and is
                // trimmed and upper-cased when set, against the stored override; for example a
                // buffer of "AB" and an override of "AB" count as unmodified.
                return KeyTipEdit != KeyTipOverride;
            }
        }

        public string KeyTip { get; private set; }

        public string KeyTipOverride { get; set; }



        public string KeyTipEdit
        {
            get
            {
                // Null is stored internally for no edit but surfaced as an empty string, so
                // bindings never receive null.
                if (_keyTipEdit != null)
                {
                    return _keyTipEdit;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // Whitespace-only input clears the edit; otherwise surrounding whitespace is
                // removed and letters are upper-cased, so " ab " becomes "AB".
                if (string.IsNullOrWhiteSpace(value))
                {
                    _keyTipEdit = null;
                }
                else
                {
                    _keyTipEdit = value.Trim().ToUpper();
                }
                OnPropertyChanged(nameof(KeyTipEdit));
                RaisePropertyChanged(nameof(IsEditModified));
                // The clear button depends on the raw field, so its visibility must be re-queried
                // after every edit.
                RaisePropertyChanged(nameof(ClearButtonVisibility));
            }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }


        /// <summary>
        /// Determines if the clear button is visible based on the text in the edit string
        /// </summary>
        /// <returns></returns>
        public Visibility ClearButtonVisibility
        {
            get
            {
                // Reads the field rather than KeyTipEdit; a null or empty edit hides the button
                // either way.
                if (!string.IsNullOrEmpty(_keyTipEdit))
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Nullify the current edit string
        /// </summary>
        public ICommand ClearCommand { get; }


        public bool HasError
        {
            get { return !string.IsNullOrEmpty(Error); }
        }

        public string Error
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value;
                OnPropertyChanged(nameof(Error));
                // HasError is computed from Error, so it is notified here.
                RaisePropertyChanged(nameof(HasError));
            }
        }
        #endregion


        #region Constructor
        public KeyTipDataItem(KeyTipDataItem parent, FrameworkElement ribbonElement, string id, string label, string defaultKeyTip)
        {
            Parent = parent;
            Id = id;
            Label = label;
            KeyTip = defaultKeyTip;
            Element = ribbonElement;
            Children = new List<KeyTipDataItem>();
            ClearCommand = new DelegateCommand(ClearEdit);
            // Until a non-null sort runs, Children and _unsortedChildren are the same list object,
            // so items added through Children land in the unsorted list.
            _unsortedChildren = Children;
            _sortOrder = null;
            _sortByLabel = true;
        }

        #endregion

        #region Edit Methods

        /// <summary>
        /// Update the edit keys to reflect the same configuration as the current runtime keys
        /// </summary>
        public void InitializeEditValues()
        {
            // Edits start from what is in force: the stored override, or an empty buffer when none
            // is set.
            if (IsOverridden)
            {
                KeyTipEdit = KeyTipOverride;
            }
            else
            {
                KeyTipEdit = null;
            }
        }

        /// <summary>
        /// Revert any changes in the current keyset and edit values
        /// </summary>
        public void Revert(bool clearOverride = false)
        {
            // Only the edit buffer and error are touched; KeyTipOverride itself is not changed
            // here, even when clearOverride is true.
            if (clearOverride || IsEditModified == false)
            {
                ClearEdit();
            }
            else
            {
                InitializeEditValues();
            }
        }

        public void ClearEdit()
        {
            KeyTipEdit = null;
            ClearError();
        }

        public void Save()
        {
            if (IsEditModified)
            {
                // An emptied buffer, or one equal to the default KeyTip, removes the override; for
                // example with default "F", typing "f" becomes "F" in the setter and clears the
                // override.
                if (string.IsNullOrWhiteSpace(KeyTipEdit) || KeyTipEdit == KeyTip)
                {
                    KeyTipOverride = null;
                }
                else
                {
                    KeyTipOverride = KeyTipEdit.ToUpper();
                }
                // The buffer and error are cleared only after a change was saved; an unmodified
                // buffer is left as it is.
                ClearEdit();
            }
        }



        #endregion

        #region Error Methods
        public void ClearError()
        {
            SetError(null);
        }

        public void SetError(string error)
        {
            Error = error;
        }
        #endregion

        #region Sort Methods

        public void SortChildren(bool? sortOrder, bool byLabel)
        {
            _sortOrder = sortOrder;
            _sortByLabel = byLabel;
            // The order is stored even on a leaf, which then returns without raising change
            // notification.
            if (HasChildren == false)
            {
                return;
            }
            if (_sortOrder == null)
            {
                Children = _unsortedChildren;
            }
            else if ((bool)_sortOrder)
            {
                // Sorts by Label or by the default KeyTip, not the override; stable ordering keeps
                // equal keys in their original order.
                Children = (from y in _unsortedChildren orderby _sortByLabel ? y.Label : y.KeyTip descending select y).ToList();
            }
            else
            {
                Children = (from y in _unsortedChildren orderby _sortByLabel ? y.Label : y.KeyTip select y).ToList();
            }
            RaisePropertyChanged(nameof(Children));
            // Recurses with the caller's arguments so every level of the tree uses the same order
            // and sort key.
            foreach (KeyTipDataItem item in Children)
            {
                item.SortChildren(sortOrder, byLabel);
            }
        }
        #endregion

        public void ResetKeyTip(string keyTip)
        {
            // Replaces the default that Save compares edits against and that key-tip sorting uses;
            // no change notification is raised.
            KeyTip = keyTip;
        }

        public FrameworkElement Element { get; }


    }
}
