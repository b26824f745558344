using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// The corporate ID code list (Corp.CorpIdCodes) the ID code editor works on.
    /// </summary>
    public class CorpIdCodesViewModel : PhdBaseViewModel<CorpIdCodesCl>
    {
        private static volatile CorpIdCodesViewModel _vm;

        private static readonly object StopLock = new object();

        private string _filterString = string.Empty;

        public static CorpIdCodesViewModel Instance
        {
            get
            {
                if (_vm == null)
                    lock (StopLock)
                        if (_vm == null)
                        {
                            var vm = new CorpIdCodesViewModel();
                            vm.Load();
                            _vm = vm;
                        }
                return _vm;
            }
        }

        /// <summary>Drops the shared list, so the next use reads it again.</summary>
        public static void Clear()
        {
            _vm?.Dispose(true);
            _vm = null;
        }

        public CorpIdCodesViewModel()
        {
            WorkStruct = new CorpIdCodesCl();
            ViewModelName = "CorpIdCodes";
        }

        /// <summary>
        /// Cleared by a label save that failed, so closing the editor does not check the products again.
        /// </summary>
        public bool CheckProductsAreValidOnClose { get; set; }

        /// <summary>
        /// Shows only the ID codes whose label contains this text (any case); empty shows all.
        /// </summary>
        public string FilterString
        {
            get => _filterString;
            set
            {
                _filterString = value ?? string.Empty;
                ICollectionView view = CollectionViewSource.GetDefaultView(_workList);
                view.Filter = string.IsNullOrEmpty(_filterString)
                    ? null
                    : new Predicate<object>(o => ((CorpIdCodesCl)o).Label.IndexOf(_filterString, StringComparison.OrdinalIgnoreCase) >= 0);
                RaisePropertyChanged(nameof(FilterString));
            }
        }

        public override void Load()
        {
            WorkStruct.LoadList(_workList);
        }

        /// <summary>
        /// A label is accepted when it is not empty and no ID code already holds it.
        /// </summary>
        public bool ValidateLabel(string label)
        {
            if (string.IsNullOrWhiteSpace(label))
                return false;
            string stored = label.Trim().Replace(" ", "_").Replace("\\", "#");
            return !_workList.Any(c => string.Equals(c.UnfilteredLabel?.Trim(), stored, StringComparison.OrdinalIgnoreCase));
        }
    }
}
