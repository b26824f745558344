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
        public SortableObservableCollection<ReservoirCl> _reservoirs = new SortableObservableCollection<ReservoirCl>();

        public FieldsCl()
        {
            _workStruc = new FieldsStruc { Label = string.Empty, Description = string.Empty };
        }

        public static explicit operator FieldsCl(FieldsStruc st)
        {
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

        /// <summary>The reservoirs under this field, filtered like the fields tree.</summary>
        public ListCollectionView Reservoirs
        {
            get
            {
                var view = _reservoirs.CollectionView;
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
                base.Dirty = value;
                _workStruc.Status = value;
            }
        }

        /// <summary>Fills <paramref name="pList"/> with every field, each with its reservoirs and their zones.</summary>
        public override void LoadList(SortableObservableCollection<FieldsCl> pList)
        {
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
            return FieldId.CompareTo(other.FieldId);
        }
    }
}
