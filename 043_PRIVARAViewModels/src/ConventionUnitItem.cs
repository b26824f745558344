using System;
using System.Linq;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Grid row for one product unit of a convention: the numerator unit and, for a ratio product,
    /// the denominator unit, picked from the corporate unit list.
    /// </summary>
    public class ConventionUnitItem : ConventionBaseItem
    {
        private CorpUnitCl _nUnit;
        private CorpUnitCl _dUnit;
        private bool _isMismatch;

        public ConventionUnitItem(CorpConventionUnitCl data, Func<ConventionBaseItem, bool> onChange) : base(onChange)
        {
            Data = data;
            _nUnit = FindUnit(data.NUnitId);
            _dUnit = data.IsRatioProduct ? FindUnit(data.DUnitId) : null;
        }

        private static CorpUnitCl FindUnit(int unitId)
        {
            return CorpUnitViewModel.Instance.WorkList?.FirstOrDefault(u => u.CorpUnitId == unitId);
        }

        public CorpConventionUnitCl Data { get; }

        public string ProductLabel => Data.ProductLabel ?? string.Empty;

        public bool IsRatio => Data.IsRatioProduct;

        public string BaseUnitLabel => IsRatio ? $"{Data.NBaseUnitLabel}/{Data.DBaseUnitLabel}" : Data.NBaseUnitLabel ?? string.Empty;

        public CorpUnitCl NUnit
        {
            get => _nUnit;
            set
            {
                if (_nUnit == value) return;
                _nUnit = value;
                if (value != null) Data.NUnitId = value.CorpUnitId;
                NotifyChange();
                RaisePropertyChanged(nameof(NUnit));
            }
        }

        public CorpUnitCl DUnit
        {
            get => _dUnit;
            set
            {
                if (_dUnit == value) return;
                _dUnit = value;
                if (value != null) Data.DUnitId = value.CorpUnitId;
                NotifyChange();
                RaisePropertyChanged(nameof(DUnit));
            }
        }

        /// <summary>Set while comparing when the other convention uses another unit for this product.</summary>
        public bool IsMismatch
        {
            get => _isMismatch;
            set { _isMismatch = value; RaisePropertyChanged(nameof(IsMismatch)); }
        }
    }
}
