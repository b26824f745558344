/*
 * Defines ZonesCl, a wrapper around a ZonesStruc row for one zone, and FieldsViewModel, the shared
 * view model behind the field, reservoir and zone tree. ZonesCl passes its properties straight to
 * the struc, marks changes through Dirty, saves some edits at once into
 * ZonesClass.ZonesClassInstance, and asks FieldsViewModel for confirmation before deleting itself
 * from its parent ReservoirCl. FieldsViewModel loads all fields into _workList, filters their
 * collection view through FieldFilter using FilterString, keeps the selected item's parent chain
 * in NotesList, and creates or renames fields with unique labels. The two sides reach each other
 * through Parent links running from zone to reservoir to field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;

using PRIVARA.EventManager;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Core.Extensions;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Core;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
//This code block is hand crafted
#region Wrapper model
    /// <summary>
    /// This class is a model/ wrapper class for DB table Zones in Corp.db
    /// It encapsulates PRIVARA.PhdSql.Tables.Corp.ZonesStruc
    /// </summary>
    public partial class ZonesCl : PhdBaseCl<ZonesCl>, IComparer<ZonesCl>, ISelectedNote
    {
        /// <summary>
        /// The struc is the only store for the zone's data; properties read and write it directly,
        /// and the explicit conversions pass this same object in and out.
        /// </summary>
        private ZonesStruc _workStruc;
        private bool _isSelected;
        #region Public Properties
        public bool IsField => false;

        public bool DefaultZone
        {
            get => _workStruc.DefaultZone;
        }
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Set by FieldsViewModel.SelectedNote as the selection moves; there is no equality
                // check, so every set raises a change notice.
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }
        /// <summary>
        /// Expected to be the owning ReservoirCl: the Label setter casts it to one, and Delete does
        /// nothing without it.
        /// </summary>
        public ISelectedNote Parent { get; set; }
        public string Note
        {
            get => _workStruc.Description;
            set
            {
                // Note and Description share the struc's Description field.
                if (_workStruc.Description == value)
                    return;

                // Filling an empty description only raises the notice; replacing existing text
                // marks the record changed and saves at once. For example null to "Top sand" is
                // not saved, but "Top sand" to "Base sand" is.
                var isNewText = string.IsNullOrEmpty(_workStruc.Description);

                _workStruc.Description = value;
                RaisePropertyChanged("Note");

                if (isNewText) 
                    return;

                Dirty = RecordStatus.Change;
                Save();
            }
        }

        public int Id => _workStruc.ZonesId;

        public int ZonesId
        {
            get => _workStruc.ZonesId;
            set
            {
                // Id changes only mark the record changed and do not call Save, unlike Abbr and
                // Label.
                if (_workStruc.ZonesId == value) return;
                _workStruc.ZonesId = value;
                RaisePropertyChanged("ZonesId");
                Dirty = RecordStatus.Change;
            }
        }

        public int ReservoirId
        {
            get => _workStruc.ReservoirId;
            set
            {
                if (_workStruc.ReservoirId == value) return;
                _workStruc.ReservoirId = value;
                RaisePropertyChanged("ReservoirId");
                Dirty = RecordStatus.Change;
            }
        }

        public string Abbr
        {
            get => _workStruc.Abbr;
            set
            {
                if (_workStruc.Abbr == value) return;
                _workStruc.Abbr = value;
                RaisePropertyChanged("Abbr");
                Dirty = RecordStatus.Change;
                // Abbr is written as soon as it changes.
                Save();
            }
        }

        public string Label
        {
            get => _workStruc.Label;
            set
            {
                //Cannot have null Zone Label
                var label = (value ?? string.Empty);
                if (label == _workStruc.Label) return;

                // The first label on a blank zone is taken without the uniqueness check, without
                // Save and without needing Parent.
                if (string.IsNullOrEmpty(_workStruc.Label))
                {
                    //We do this to create models with an empty Zone name and sent to Reservoir.Zones
                    _workStruc.Label = label;
                    RaisePropertyChanged("Label");
                    return;
                }

                //Validate that the name will not be used by other zone
                //If it does add a unique extension
                var reservoirParent = (ReservoirCl)Parent;
                // Parent must be a ReservoirCl here; another type fails the cast and a null Parent
                // fails the call. Only when the reservoir gives back a label different from the
                // current one is it stored, announced and saved.
                label = reservoirParent.GetUniquelabel(label, _workStruc.Label, true);

                if (label != _workStruc.Label)
                {
                    _workStruc.Label = label;
                    RaisePropertyChanged("Label");

                    Dirty = RecordStatus.Change;
                    Save();
                }
            }
        }

        public string Description
        {
            get => _workStruc.Description;
            set
            {
                // Unlike Note, an edit here always marks the record changed but does not save.
                if (_workStruc.Description == value) return;
                _workStruc.Description = value;
                RaisePropertyChanged("Description");
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// The struc's Status is the real record state; the base value is brought into line with it
        /// before every read and write, and a write goes to both.
        /// </summary>
        public override RecordStatus Dirty
        {
            get
            {
                if (base.Dirty != _workStruc.Status)
                    base.Dirty = _workStruc.Status;

                return _workStruc.Status;
            }
            set
            {
                if (base.Dirty != _workStruc.Status)
                    base.Dirty = _workStruc.Status;

                base.Dirty = value;
                _workStruc.Status = base.Dirty;
            }
        }

        public bool InUse 
        {
            get => _workStruc.InUse;
        }
        #endregion

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ZonesCl()
        {
            // In the designer _workStruc stays null; otherwise a blank struc with empty strings is
            // made so Label and Abbr comparisons start from empty rather than null.
            if (IsDesignMode())
                return;

            _workStruc = new ZonesStruc()
            {
                Abbr = string.Empty,
                Label = string.Empty,
                Description = string.Empty
            };
        }
        /// <summary>
        /// Conversion from ZonesStruc to ZonesCl
        /// </summary>
        /// <param name="st">PRIVARA.PhdSql.Tables.Corp.ZonesStruc structure to be converted</param>
        /// <returns>New ZonesCl object with its members set to the converted structure</returns>
        public static explicit operator ZonesCl(ZonesStruc st)
        {
            // The wrapper takes st itself, so edits through it change that struc; null is refused
            // with InvalidOperationException.
            if (st == null)
                throw new InvalidOperationException();

            return new ZonesCl { _workStruc = st };
        }//operator ZonesCl

        /// <summary>
        /// Conversion from ZonesCl to ZonesStruc
        /// </summary>
        /// <param name="cl">ZonesCl wrapper class to be converted</param>
        /// <returns>New PRIVARA.PhdSql.Tables.Corp.ZonesStruc converted from ZonesCl</returns>
        public static explicit operator ZonesStruc(ZonesCl cl)
        {
            if (cl == null)
                throw new InvalidOperationException();

            return cl._workStruc;
        }//operator ZonesStruc

        /// <summary>
        /// Checks the status of its lone member, _workStruc.Status (the status of the struc) and sends _workstruc to setById accordingly
        /// Overridden (polymorphism) here from the abstract base class in order to set single or not
        /// </summary>
        public override void Save()
        {
            try
            {
                // Insert first adds the struc to the shared ZonesClass list. Delete removes the
                // struc that setById returns, empties the deleted list and returns before the
                // write below.
                switch (Dirty)
                {
                    case RecordStatus.Insert:
                        ZonesClass.ZonesClassInstance.WorkList.Add(_workStruc);
                        break;
                    case RecordStatus.Delete:
                        ZonesClass.ZonesClassInstance.WorkList.Remove(ZonesClass.ZonesClassInstance.setById(_workStruc));
                        ZonesClass.ZonesClassInstance.WorkList.DeletedList.Clear();
                        return;
                }

                // Any state other than Clean is written through setById, and the struc it returns
                // replaces _workStruc.
                if (Dirty != RecordStatus.Clean)
                    _workStruc = ZonesClass.ZonesClassInstance.setById(_workStruc);
            }
            catch (Exception ex)
            {
                // Failures are logged to the GUI log and not rethrown, so callers never see a
                // failed save.
                LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI);
            }
        }
        #region Comparion Members
        public int Compare(ZonesCl x, ZonesCl y)
        {
            // Orders by ZonesId with nulls first: (null, z) is -1, (z, null) is 1, (null, null) is
            // 0, and ids 3 and 7 give a negative result.
            if (x != null)
                return y != null
                    ? x.ZonesId.CompareTo(y.ZonesId)
                    : 1;
            else
                return y != null ? -1 : 0;
        }

        public override int CompareTo(ZonesCl other)
        {
            // Same order as Compare, but other must not be null.
            return ZonesId.CompareTo(other.ZonesId);
        }
        #endregion

        public void Delete()
        {
            var res = Parent as ReservoirCl;

            if (res == null) return;

            // The zone is found in the reservoir's _zones by ZonesId; if it is missing,
            // res.Zones.Refresh() is called once before looking again.
            var i = res._zones.FirstOrDefault(z => z.ZonesId == ZonesId);

            if (i == null)
            {
                res.Zones.Refresh();
                i = res._zones.FirstOrDefault(z => z.ZonesId == ZonesId);
                if (i == null) return;
            }

            var delete = true;
            var field = res.Parent as FieldsCl;
            var fieldsVm = FieldsViewModel.Instance;
            // The dialog appears only when the reservoir belongs to a field and confirmations are
            // on. A yes answer can turn later confirmations off through DoNotShowAgain; any other
            // answer, including none, leaves delete false.
            if (field != null && fieldsVm.ShowDeleteConfirmation)
            {
                var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, "This action will delete the {0} Zone.", i.Label);
                FieldsViewModel.Instance.ShowConfirmationDialog(FieldsViewModel.DeleteZoneInteractionKey, message, dialog =>
                {
                    if (dialog.Result.GetValueOrDefault())
                        fieldsVm.ShowDeleteConfirmation = !dialog.DoNotShowAgain;
                    if (!dialog.Result.GetValueOrDefault())
                        delete = false;
                });
            }
            if (!delete)
                return;

            // The object found by id, not necessarily this one, is removed from the reservoir,
            // then marked Delete and saved so its row leaves ZonesClass.
            res.RemoveZone(i);

            i.Dirty = RecordStatus.Delete;
            i.Save();
        }
    }//ZonesCl
#endregion

//This code block is hand crafted
#region View model.
    /// <summary>
    /// View model class for DataGrid DB display
    /// This class inherits from PhdBaseViewModel and encapsulates FieldsCl model
    /// </summary>
    public class FieldsViewModel : PhdBaseViewModel<FieldsCl>
    {
        //Members of FieldsViewModel
        private const string _newFieldLabel = "Field";

        private static readonly object StopLock = new object();
        private static volatile FieldsViewModel _csVm;

        /// <summary>
        /// After a selection this holds the chain from the top ancestor down to the selected item.
        /// </summary>
        private SortableObservableCollection<ISelectedNote> _notesList = new SortableObservableCollection<ISelectedNote>();

        private ISelectedNote _selectedNote;
        private object[] _selectedNotes;
        private ISelectedNote _selectedField;
        private KeyValuePair<object, string> _itemToEdit;

        /// <summary>
        /// Keys under which ShowConfirmationDialog registers each dialog with InteractionService
        /// and later ends it.
        /// </summary>
        public const string DeleteFieldInteractionKey = "FieldsDeleteKey";
        public const string DeleteReservoirInteractionKey = "ReservoirsDeleteKey";
        public const string DeleteZoneInteractionKey = "ZonesDeleteKey";

        #region View Model Instance
        /// <summary>
        /// FieldsViewModel, Add view model that is constructed the first time it's called
        /// Note that we rely on early incantation occured in AppViewModel when the app starts up so that the  first call is cheap and but not the second.
        /// </summary>
        public static FieldsViewModel Instance
        {
            get
            {
                if (_csVm == null)
                {
                    lock (StopLock)
                    {
                        // Created with confirmations on; unlike CaseFieldsViewModel, the getter
                        // does not call Load.
                        if (_csVm == null)
                            _csVm = new FieldsViewModel {ShowDeleteConfirmation = true};
                    }
                }
                return _csVm;
            }
        }//Instance

        public static void Clear()
        {
            _csVm?.Dispose(true);
            
            _csVm = null;
        }
        #endregion
        
        public bool ShowDeleteConfirmation { get; set; }

        private string _filterString;
        #region Selected Note

        public ISelectedNote SelectedNote
        {
            get => _selectedNote;
            set
            {
                // Null is ignored so the last selection stays; the old item is unmarked before the
                // new one is marked, so this path leaves at most one item with IsSelected set.
                if (value == null)
                    return;

                if (_selectedNote != null)
                    _selectedNote.IsSelected = false;
                
                _selectedNote = value;
                _selectedNote.IsSelected = true;

                RaisePropertyChanged("SelectedNote");
            }
        }
        public object[] SelectedNotes
        {
            get => _selectedNotes;
            set
            {
                _selectedNotes = value;
                if (_selectedNotes != null)
                {
                    // Only the first object becomes SelectedNote; the array must hold at least one
                    // item, and that item must be an ISelectedNote.
                    SelectedNote = (ISelectedNote)_selectedNotes[0];
                    SetNotesList(SelectedNote);
                }
                RaisePropertyChanged("SelectedNotes");
            }
        }

        public ISelectedNote SelectedField
        {
            get => _selectedField;
            set
            {
                _selectedField = value;
                RaisePropertyChanged("SelectedField");
            }
        }

        public KeyValuePair<object, string> ItemToEdit
        {
            get => _itemToEdit;
            set
            {
                _itemToEdit = value;
                RaisePropertyChanged("ItemToEdit");
            }
        }

        public SortableObservableCollection<ISelectedNote> NotesList
        {
            get => _notesList;
            set
            {
                _notesList = value;
                RaisePropertyChanged("NotesList");
            }
        }
        #endregion

        /// <summary>
        /// Determine if in design mode.
        /// </summary>
        /// <remarks>
        /// Based on the regular way of determining if in design mode
        /// but making the method shared.
        /// </remarks>
        /// <returns>True if in design mode.</returns>
        public static bool IsDesignMode()
        {
            return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
        }//IsDesignMode

        /// <summary>
        /// Disposes the old list and every item in it (each must implement IDisposable), then
        /// rebuilds it from the top ancestor down: a zone gives field, reservoir, zone, and a field
        /// gives just itself. SelectedField becomes whichever entry is a FieldsCl.
        /// </summary>
        private void SetNotesList(object note)
        {
            if (NotesList != null)
            {
                NotesList.ForEach(n => { ((IDisposable)n).Dispose(); });
                NotesList.Dispose();
            }
            NotesList = new SortableObservableCollection<ISelectedNote>();

            var noteTemp = (ISelectedNote)note;

            // A null note leaves the new list empty and SelectedField unchanged.
            if (noteTemp == null) return;
            if (noteTemp.Parent != null)
            {
                if (noteTemp.Parent.Parent != null)
                {
                    NotesList.Add(noteTemp.Parent.Parent);
                    if (noteTemp.Parent.Parent is FieldsCl)
                    {
                        SelectedField = noteTemp.Parent.Parent;
                    }
                }
                
                NotesList.Add(noteTemp.Parent);
                if (noteTemp.Parent is FieldsCl)
                {
                    SelectedField = noteTemp.Parent;
                }
            }
            NotesList.Add(noteTemp);
            if (noteTemp is FieldsCl)
            {
                SelectedField = noteTemp;
            }
        }

        /// <summary>
        /// Individual (Lightweight) View Model for instantiation in the Case Form
        /// </summary>
        private FieldsViewModel()
        {
            ViewModelName = "Fields";
            if (IsDesignMode()) return;
            WorkStruct = new FieldsCl();   
        }

        /// <summary>
        /// Pull in all of the data from FieldsCl
        /// </summary>
        public override void Load()
        {
            // Refills the list and attaches FieldFilter inside DeferRefresh so the view is rebuilt
            // once instead of once per change.
            _workList.Clear();
            WorkStruct.LoadList(_workList);

            using (_workList.CollectionView.DeferRefresh())
            {
                _workList.CollectionView.Filter = FieldFilter;
            }

            // The selection is left as it is if the database holds no fields.
            var firstField = _workList.FirstOrDefault();
            if (firstField != null)
                SelectedNotes = new object[] { firstField };
        }

        public override void Save()
        {
            // Writes every pending change in FieldsClass at once, then reloads, which also moves
            // the selection to the first field.
            FieldsClass.FieldsClassInstance.setAll();
            Load();
        }

        public FieldsCl AddField()
        {
            var fieldsClass = FieldsClass.FieldsClassInstance;
            // The label passes the current field labels and the "_{0}" pattern to GetUniqueLabel,
            // starting from "Field".
            var newField = new FieldsCl
            {
                Label = _newFieldLabel.GetUniqueLabel(WorkList.Select(f => f.Label), "_{0}", 60),
                Description = "New Field",
                Dirty = RecordStatus.Insert,
            };

            // The new field is added to FieldsClass as a FieldsStruc marked Insert and written by
            // setAll; the object returned comes from a fresh LoadList, matched by label, not
            // newField itself, and First() throws if no loaded field has that label.
            fieldsClass.WorkList.Add((FieldsStruc)newField);

            fieldsClass.setAll();
            
            var fieldListClone = new SortableObservableCollection<FieldsCl>();

            newField.LoadList(fieldListClone);

            return (from x in fieldListClone where x.Label == newField.Label select x).ToList().First();
        }

        internal string GetUniquelabel(string newLabel, string originalLabel, bool validateName)
        {
            // Blank input falls back to the original label; when validating, the user is warned
            // and the original is returned unchanged.
            if (string.IsNullOrWhiteSpace(newLabel))
            {
                newLabel = originalLabel;
                if (validateName)
                {
                    ShowInvalidMessage("You cannot have an empty Field name. Please rename the Field.");
                    return originalLabel;
                }
            }

            // While validating a rename, a name any field already uses, compared ignoring case, is
            // refused: renaming "North" to "south" while "South" exists warns and returns "North".
            if (validateName && !string.IsNullOrEmpty(originalLabel) && this.WorkList.Any(x => x.Label.Equals(newLabel, StringComparison.InvariantCultureIgnoreCase)))
            {
                ShowInvalidMessage($"The Field name '{newLabel}' is already in use. Please rename the Field.");
                return originalLabel;
            }

            newLabel = newLabel.GetUniqueLabel(this.WorkList.Select(f => f.Label), "_{0}", 60);

            return newLabel;
        }

        public void ShowConfirmationDialog(string key, string message, Action<IInteractionViewModel> callback, bool showDontShowAgain = true)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));
            // key must not be blank. The caller's callback runs before EndInteraction closes the
            // interaction under the same key, and showDontShowAgain decides whether the dialog
            // offers to save the answer.
            var confirmDialog = new PRIVARA.ViewModels.Dialog.ConfirmInteractionViewModel
            {
                Message = message,
                CanSaveResponse = showDontShowAgain,
                ResultCallback = (dialog) =>
                {
                    callback?.Invoke(dialog);
                    PRIVARA.ViewModels.Classes.InteractionService.Instance.EndInteraction(key);
                }
            };
            PRIVARA.ViewModels.Classes.InteractionService.Instance.BeginInteraction(key, confirmDialog);
        }

        internal void ShowInvalidMessage(string message)
        {
            DialogService.Instance.ShowMessage(message, "ERROR", false, null, null, PrivaraMessageBoxModes.Warning);
        }

        /// <summary>
        /// Add an index to this module to assist in the initial setup of the cases.
        /// </summary>
        /// <param name="index">FieldsCl</param>
        /// <returns>FieldsCl</returns>
        public override FieldsCl this[FieldsCl index]
        {
            get
            {
                // Every read reloads, which resets the selection to the first field, then returns
                // the first exact, case-sensitive label match or a new FieldsCl.
                var ret = new FieldsCl();
                Load();

                foreach (var write in from z in _workList where z.Label == index.Label select z)
                {
                    ret = write;
                    break;
                }

                return ret;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                // When no label matches, FirstOrDefault gives null, IndexOf returns -1 and nothing
                // is replaced.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.Label == index.Label));
                if (pos >= 0) _workList[pos] = value;
            }
        }

        public string FilterString
        {
            get => _filterString;
            set
            {
                _filterString = value;
                RaisePropertyChanged("FilterString");
                // Refreshing the view runs FieldFilter again over every field with the new text.
                FieldsView.Refresh();
            }
        }

        public ListCollectionView FieldsView
        {
            get
            {
                // Attaches the filter if Load has not yet done so.
                if (_workList != null && _workList.CollectionView.Filter == null)
                {
                    using (_workList.CollectionView.DeferRefresh())
                    {
                        _workList.CollectionView.Filter = FieldFilter;
                    }
                }

                return _workList != null ? _workList.CollectionView : new ListCollectionView(new List<FieldsCl>());
            }
        }

        /// <summary>
        /// Serves all three item types and always reads the shared instance's filter text. Matching
        /// is by upper-cased substring, an empty filter passes everything, and any other item type
        /// is rejected. For example, filter "sa" keeps field "North" when one of its zones has
        /// abbreviation "SAND".
        /// </summary>
        public static bool FieldFilter(object item)
        {
            var field = item as FieldsCl;
            if (field != null)
            {
                // The field's child view is refreshed before the field is tested, even when the
                // filter is empty.
                field.Reservoirs.Refresh();

                if (string.IsNullOrEmpty(Instance._filterString))
                    return true;

                if (field.Label.ToUpper().Contains(Instance._filterString.ToUpper()))
                    return true;

                // A field also passes when any zone in any of its reservoirs matches by label or
                // abbreviation.
                if (field._reservoirs.Any(cf => cf._zones.Any(x => x.Label.ToUpper().Contains(Instance._filterString.ToUpper())) ||
                                                 cf._zones.Any(x => x.Abbr.ToUpper().Contains(Instance._filterString.ToUpper()))))
                {
                    return true;
                }

                return field._reservoirs.Any(x => x.Label.ToUpper().Contains(Instance._filterString.ToUpper()));
            }

            // A reservoir passes on its own label, its parent field's label, or any zone label or
            // abbreviation.
            var res = item as ReservoirCl;

            if (res != null)
            {
                res.Zones.Refresh();

                if (string.IsNullOrEmpty(Instance._filterString))
                    return true;

                if (res.Label.ToUpper().Contains(Instance._filterString.ToUpper()))
                    return true;

                if (res.Parent != null && res.Parent.Label.ToUpper().Contains(Instance._filterString.ToUpper()))
                {
                    return true;
                }

                return res._zones.Any(cf => cf.Label.ToUpper().Contains(Instance._filterString.ToUpper()) ||
                                                cf.Abbr.ToUpper().Contains(Instance._filterString.ToUpper()));
            }

            // A zone passes on its own label or abbreviation, its reservoir's label, or its
            // field's label.
            var zone = item as ZonesCl;

            if (zone == null)
                return false;

            if (string.IsNullOrEmpty(Instance._filterString))
                return true;

            if (zone.Label.ToUpper().Contains(Instance._filterString.ToUpper()) || zone.Abbr.ToUpper().Contains(Instance._filterString.ToUpper()))
                return true;

            if (zone.Parent != null && zone.Parent.Label.ToUpper().Contains(Instance._filterString.ToUpper()))
                return true;

            return zone.Parent != null && zone.Parent.Parent != null &&
                   zone.Parent.Parent.Label.ToUpper().Contains(Instance._filterString.ToUpper());
        }
    }//FieldsViewModel
#endregion
}//PRIVARA.ViewModels
