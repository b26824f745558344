using System.Windows.Data;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// The case's identification codes (kept by FbidCodesCl) and its how-it-works state.
    /// </summary>
    public partial class CurrentCaseCl
    {
        private FbidCodesCl _idCodes;

        /// <summary>
        /// The loaded codes; null until they are first read. Setting null drops them, so the next
        /// read loads the codes of the case open then.
        /// </summary>
        private CaseIdCodeEntryViewModel _idCodesList
        {
            get { return _idCodes?.IdCodesList; }
            set
            {
                if (value != null) return;
                _idCodes?.Dispose();
                _idCodes = null;
            }
        }

        private FbidCodesCl IdCodes => _idCodes ?? (_idCodes = new FbidCodesCl());

        public CaseIdCodeEntryViewModel IdCodesList => IdCodes.IdCodesList;

        public ListCollectionView IdCodesView => IdCodes.IdCodesView;

        public string IdCodefilterString
        {
            get { return IdCodes.IdCodefilterString; }
            set
            {
                IdCodes.IdCodefilterString = value;
                RaisePropertyChanged(nameof(IdCodefilterString));
            }
        }

        public int FilterDisplayMode
        {
            get { return IdCodes.FilterDisplayMode; }
            set
            {
                IdCodes.FilterDisplayMode = value;
                RaisePropertyChanged(nameof(FilterDisplayMode));
            }
        }

        public object HiwVisibility
        {
            get { return _hiwVisibility; }
            set
            {
                _hiwVisibility = value;
                RaisePropertyChanged(nameof(HiwVisibility));
            }
        }
    }
}
