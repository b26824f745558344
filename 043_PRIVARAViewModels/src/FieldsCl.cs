/*
 * Represents one field row in the field, reservoir and zone tree and writes its edits back through
 * FieldsClass. LoadList builds the tree from FieldsClass and ReservoirsClass rows. AddReservoir,
 * Delete, Label and Note change the row and call Save, which inserts or updates it through setById
 * and keeps the returned row. The Dirty status lives on the wrapped row itself, so Save and the
 * tree read the same status.
 */
using System;
using System.Linq;
using System.Windows.Data;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Field node, the top of the field/reservoir/zone tree: wraps a FieldsStruc and holds its
    /// reservoirs.
    /// </summary>
    public class FieldsCl : PhdBaseCl<FieldsCl>, ISelectedNote
    {
        private FieldsStruc _workStruc;
        private bool _isSelected;
        /// <summary>
        /// Filled by LoadList and AddReservoir; Reservoirs exposes it through a filtered view.
        /// </summary>
        public SortableObservableCollection<ReservoirCl> _reservoirs = new SortableObservableCollection<ReservoirCl>();

        public FieldsCl()
        {
            _workStruc = new FieldsStruc { Label = string.Empty, Description = string.Empty };
        }

        public static explicit operator FieldsCl(FieldsStruc st)
        {
            // A null row throws InvalidOperationException instead of giving an empty node.
            if (st == null)
                throw new InvalidOperationException();
            return new FieldsCl { _workStruc = st };
        }

        public static explicit operator FieldsStruc(FieldsCl cl)
        {
            if (cl == null)
                throw new InvalidOperationException();
            return cl._workStruc;
        }

        public bool IsField => true;

        public bool IsSelected
        {
            get => _isSelected;
            set { _isSelected = value; RaisePropertyChanged(nameof(IsSelected)); }
        }

        /// <summary>A field is the top of the tree and has no parent.</summary>
        public ISelectedNote Parent { get; set; }

        public int Id => _workStruc.FieldId;

        public int FieldId => _workStruc.FieldId;

        public bool InUse => _workStruc.InUse;

        public bool DefaultField => _workStruc.DefaultField;

        /// <summary>Adds a stored reservoir under this field, its label made unique among the field's reservoirs.</summary>
        public ReservoirCl AddReservoir(string label)
        {
            // The label is made unique against the labels of the reservoirs already under this
            // field, using the "_{0}" suffix format, before the row exists.
            var reservoir = (ReservoirCl)new ReservoirsStruc
            {
                FieldId = FieldId,
                Label = (label ?? string.Empty).GetUniqueLabel(_reservoirs.Select(r => r.Label), "_{0}", 60),
                Description = string.Empty
            };
            reservoir.Parent = this;
            // Marked Insert and saved before it joins _reservoirs, so the list only receives a
            // reservoir that has gone through Save.
            reservoir.Dirty = RecordStatus.Insert;
            reservoir.Save();
            _reservoirs.Add(reservoir);
            return reservoir;
        }

        /// <summary>Deletes the field from the store and the fields list, after the user confirms when asked to.</summary>
        public void Delete()
        {
            var fieldsVm = FieldsViewModel.Instance;
            var delete = true;
            // delete is read just after ShowConfirmationDialog returns, so a refusal only stops
            // the delete if the callback has run by then.
            if (fieldsVm.ShowDeleteConfirmation)
            {
                var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, "This action will delete the {0} Field.", Label);
                fieldsVm.ShowConfirmationDialog(FieldsViewModel.DeleteFieldInteractionKey, message, dialog =>
                {
                    // Only a confirmed answer updates ShowDeleteConfirmation; ticking "do not show
                    // again" and then cancelling changes nothing.
                    if (dialog.Result.GetValueOrDefault())
                        fieldsVm.ShowDeleteConfirmation = !dialog.DoNotShowAgain;
                    if (!dialog.Result.GetValueOrDefault())
                        delete = false;
                });
            }
            if (!delete)
                return;

            // The node leaves the shown list first; the row is then saved with Delete status and
            // finally taken out of the FieldsClass WorkList.
            fieldsVm.WorkList.Remove(this);
            Dirty = RecordStatus.Delete;
            Save();
            FieldsClass.FieldsClassInstance.WorkList.Remove(_workStruc);
        }

        /// <summary>The reservoirs under this field, filtered like the fields tree.</summary>
        public ListCollectionView Reservoirs
        {
            get
            {
                var view = _reservoirs.CollectionView;
                // The shared FieldFilter is set once, on first use, and kept on the view
                // afterwards.
                if (view.Filter == null)
                    view.Filter = FieldsViewModel.FieldFilter;
                return view;
            }
        }

        public string Note
        {
            get => _workStruc.Description;
            set
            {
                if (_workStruc.Description == value)
                    return;
                // Note and Description both edit the row's Description. Text typed into an empty
                // description is kept in the row but neither marked changed nor saved here;
                // replacing existing text marks Change and saves at once.
                var isNewText = string.IsNullOrEmpty(_workStruc.Description);
                _workStruc.Description = value;
                RaisePropertyChanged("Note");
                if (isNewText)
                    return;
                Dirty = RecordStatus.Change;
                Save();
            }
        }

        public string Description
        {
            get => _workStruc.Description;
            set
            {
                if (_workStruc.Description == value) return;
                _workStruc.Description = value;
                RaisePropertyChanged("Description");
                // Unlike Note, this only marks the row changed and leaves saving to the caller.
                Dirty = RecordStatus.Change;
            }
        }

        public string Label
        {
            get => _workStruc.Label;
            set
            {
                var label = value ?? string.Empty;
                if (label == _workStruc.Label) return;
                // A first label on an empty one is taken as given, with no uniqueness check and no
                // save; later renames go through GetUniquelabel, and only a result different from
                // the current label is stored and saved.
                if (string.IsNullOrEmpty(_workStruc.Label))
                {
                    _workStruc.Label = label;
                    RaisePropertyChanged("Label");
                    return;
                }
                label = FieldsViewModel.Instance.GetUniquelabel(label, _workStruc.Label, true);
                if (label != _workStruc.Label)
                {
                    _workStruc.Label = label;
                    RaisePropertyChanged("Label");
                    Dirty = RecordStatus.Change;
                    Save();
                }
            }
        }

        public override RecordStatus Dirty
        {
            get => _workStruc.Status;
            set
            {
                // Both the base status and the row's Status are set; the getter reads the row
                // only.
                base.Dirty = value;
                _workStruc.Status = value;
            }
        }

        /// <summary>Fills <paramref name="pList"/> with every field, each with its reservoirs and their zones.</summary>
        public override void LoadList(SortableObservableCollection<FieldsCl> pList)
        {
            // IncLoading and DecLoading bracket the load; an exception is logged and leaves pList
            // holding the fields added so far.
            IncLoading();
            try
            {
                pList.Clear();
                foreach (var st in FieldsClass.FieldsClassInstance.getAll().ToList())
                {
                    var field = (FieldsCl)st;
                    foreach (var rs in ReservoirsClass.ReservoirsClassInstance.getByFk(new ReservoirsStruc { FieldId = field.FieldId }).ToList())
                    {
                        var reservoir = (ReservoirCl)rs;
                        reservoir.Parent = field;
                        // Each reservoir gets its parent and zones before it is added to the
                        // field.
                        reservoir.LoadZones();
                        field._reservoirs.Add(reservoir);
                    }
                    pList.Add(field);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI);
            }
            finally
            {
                DecLoading();
            }
        }

        public override void Save()
        {
            try
            {
                // A new row joins the FieldsClass WorkList first; any non-clean status then goes
                // through setById, whose returned row replaces the wrapped one. A clean row is not
                // written, and failures are logged, not thrown.
                if (Dirty == RecordStatus.Insert)
                    FieldsClass.FieldsClassInstance.WorkList.Add(_workStruc);
                if (Dirty != RecordStatus.Clean)
                    _workStruc = FieldsClass.FieldsClassInstance.setById(_workStruc);
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI);
            }
        }

        public override int CompareTo(FieldsCl other)
        {
            // Orders fields by FieldId only.
            return FieldId.CompareTo(other.FieldId);
        }
    }
}
