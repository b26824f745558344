using System;
using System.Collections.Generic;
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
    /// Reservoir node of the field/reservoir/zone tree: wraps a ReservoirsStruc and holds its
    /// zones; its Parent is the field.
    /// </summary>
    public class ReservoirCl : PhdBaseCl<ReservoirCl>, ISelectedNote
    {
        private ReservoirsStruc _workStruc;
        private bool _isSelected;
        public SortableObservableCollection<ZonesCl> _zones = new SortableObservableCollection<ZonesCl>();

        public ReservoirCl()
        {
            _workStruc = new ReservoirsStruc { Label = string.Empty, Description = string.Empty };
        }

        public static explicit operator ReservoirCl(ReservoirsStruc st)
        {
            if (st == null)
                throw new InvalidOperationException();
            return new ReservoirCl { _workStruc = st };
        }

        public static explicit operator ReservoirsStruc(ReservoirCl cl)
        {
            if (cl == null)
                throw new InvalidOperationException();
            return cl._workStruc;
        }

        public bool IsField => false;

        public bool IsSelected
        {
            get => _isSelected;
            set { _isSelected = value; RaisePropertyChanged(nameof(IsSelected)); }
        }

        public ISelectedNote Parent { get; set; }

        public int Id => _workStruc.ReservoirId;

        public int ReservoirId => _workStruc.ReservoirId;

        public int FieldId => _workStruc.FieldId;

        public bool InUse => _workStruc.InUse;

        /// <summary>The zones under this reservoir, filtered like the fields tree.</summary>
        public ListCollectionView Zones
        {
            get
            {
                var view = _zones.CollectionView;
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
                if (string.IsNullOrEmpty(_workStruc.Label))
                {
                    _workStruc.Label = label;
                    RaisePropertyChanged("Label");
                    return;
                }
                var siblings = (Parent as FieldsCl)?._reservoirs.Where(r => r != this).Select(r => r.Label) ?? Enumerable.Empty<string>();
                label = UniqueLabel(label, _workStruc.Label, true, siblings, "Reservoir");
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
                base.Dirty = value;
                _workStruc.Status = value;
            }
        }

        /// <summary>A zone label not yet used under this reservoir (see UniqueLabel).</summary>
        public string GetUniquelabel(string newLabel, string originalLabel, bool validateName)
        {
            return UniqueLabel(newLabel, originalLabel, validateName, _zones.Where(z => z.Label != originalLabel).Select(z => z.Label), "Zone");
        }

        /// <summary>
        /// A blank name, or a rename to a name already taken, keeps the original (with a message
        /// when validating); otherwise a "_n" suffix makes the name unique.
        /// </summary>
        internal static string UniqueLabel(string newLabel, string originalLabel, bool validateName, IEnumerable<string> taken, string kind)
        {
            var takenList = taken.ToList();
            if (string.IsNullOrWhiteSpace(newLabel))
            {
                newLabel = originalLabel;
                if (validateName)
                {
                    FieldsViewModel.Instance.ShowInvalidMessage($"You cannot have an empty {kind} name. Please rename the {kind}.");
                    return originalLabel;
                }
            }
            if (validateName && !string.IsNullOrEmpty(originalLabel) && takenList.Any(x => x.Equals(newLabel, StringComparison.InvariantCultureIgnoreCase)))
            {
                FieldsViewModel.Instance.ShowInvalidMessage($"The {kind} name '{newLabel}' is already in use. Please rename the {kind}.");
                return originalLabel;
            }
            return (newLabel ?? string.Empty).GetUniqueLabel(takenList, "_{0}", 60);
        }

        /// <summary>Reads the reservoir's zones.</summary>
        public void LoadZones()
        {
            _zones.Clear();
            foreach (var st in ZonesClass.ZonesClassInstance.getByFk(new ZonesStruc { ReservoirId = ReservoirId }).ToList())
            {
                var zone = (ZonesCl)st;
                zone.Parent = this;
                _zones.Add(zone);
            }
        }

        public void RemoveZone(ZonesCl zone)
        {
            _zones.Remove(zone);
        }

        public bool DefaultReservoir => _workStruc.DefaultReservoir;

        /// <summary>Adds a stored zone under this reservoir, labelled "New Zone" made unique among its zones.</summary>
        public ZonesCl AddZone()
        {
            var zone = new ZonesCl { Parent = this };
            zone.ReservoirId = ReservoirId;
            zone.Label = GetUniquelabel("New Zone", null, false);
            zone.Dirty = RecordStatus.Insert;
            zone.Save();
            _zones.Add(zone);
            return zone;
        }

        /// <summary>Deletes the reservoir from the store and its field, after the user confirms when asked to.</summary>
        public void Delete()
        {
            var fieldsVm = FieldsViewModel.Instance;
            var delete = true;
            if (fieldsVm.ShowDeleteConfirmation)
            {
                var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, "This action will delete the {0} Reservoir.", Label);
                fieldsVm.ShowConfirmationDialog(FieldsViewModel.DeleteReservoirInteractionKey, message, dialog =>
                {
                    if (dialog.Result.GetValueOrDefault())
                        fieldsVm.ShowDeleteConfirmation = !dialog.DoNotShowAgain;
                    if (!dialog.Result.GetValueOrDefault())
                        delete = false;
                });
            }
            if (!delete)
                return;

            (Parent as FieldsCl)?._reservoirs.Remove(this);
            Dirty = RecordStatus.Delete;
            Save();
            ReservoirsClass.ReservoirsClassInstance.WorkList.Remove(_workStruc);
        }

        public override void Save()
        {
            try
            {
                if (Dirty == RecordStatus.Insert)
                    ReservoirsClass.ReservoirsClassInstance.WorkList.Add(_workStruc);
                if (Dirty != RecordStatus.Clean)
                    _workStruc = ReservoirsClass.ReservoirsClassInstance.setById(_workStruc);
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI);
            }
        }

        public override int CompareTo(ReservoirCl other)
        {
            return ReservoirId.CompareTo(other.ReservoirId);
        }
    }
}
