using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using PRIVARA.Common;
using PRIVARA.Core;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Grid row for one convention (CorpConventionCl) with a row per product unit. A label edit is
    /// checked by the owner and then saved; a clone's label is only held until it is saved.
    /// </summary>
    public class ConventionItem : ConventionBaseItem
    {
        private readonly bool _isClone;
        private string _label;
        private int _corpDefault;

        public ConventionItem(CorpConventionCl data, bool isClone, Func<ConventionBaseItem, bool> onChange) : base(onChange)
        {
            Data = data;
            _isClone = isClone;
            _label = data.Label;
            _corpDefault = data.CorpDefault;
            UnitList = new SortableObservableCollection<ConventionUnitItem>();
            foreach (var unit in data.UnitList)
            {
                UnitList.Add(new ConventionUnitItem(unit, onChange));
            }
            RemoveCommand = new DelegateCommand(() => CorpConventionViewModel.Instance.Remove(this), CanRemove);
        }

        public CorpConventionCl Data { get; }

        [Browsable(false)]
        public SortableObservableCollection<ConventionUnitItem> UnitList { get; }

        public ListCollectionView UnitListView => UnitList.CollectionView;

        public DelegateCommand RemoveCommand { get; }

        /// <summary>True while the convention holds changes not yet written.</summary>
        public override bool IsDirty => Data.Dirty != RecordStatus.Clean;

        public string Label
        {
            get => _label;
            set
            {
                if (_label == value) return;
                var old = _label;
                _label = value;
                if (!_isClone)
                {
                    if (NotifyChange())
                        Save();
                    else
                        _label = old;
                }
                RaisePropertyChanged(nameof(Label));
            }
        }

        public int CorpDefault
        {
            get => _corpDefault;
            set { _corpDefault = value; RaisePropertyChanged(nameof(CorpDefault)); }
        }

        /// <summary>True when the current case uses this convention.</summary>
        public bool IsActive => Data.CorpConventionId == CurrentCaseCl.Instance.CorpConventionId;

        /// <summary>A convention in use, kept from deletion, the default or the active one cannot be removed.</summary>
        private bool CanRemove()
        {
            return !CorpConventionViewModel.Instance.Comparing && Data.DoNotDelete == 0 && !Data.InUse && Data.CorpDefault != 1 && !IsActive;
        }

        /// <summary>Writes the label and default flag held here to the convention.</summary>
        public void Save()
        {
            Data.Label = _label;
            Data.CorpDefault = _corpDefault;
            if (Data.Dirty == RecordStatus.Clean)
                Data.Dirty = RecordStatus.Change;
            Data.Save();
        }

        protected override void Dispose(bool native)
        {
            base.Dispose(native);
            UnitList.Dispose();
        }
    }
}
