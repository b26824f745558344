using System.ComponentModel;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    /// <remarks/>
    public sealed class CaseInvestmentViewModel : PhdBaseViewModel<CaseInvestmentCl>
    {
        /// <summary>
        /// Passes this view model to the record object, unlike the constructor that takes a
        /// property handler, which builds the record object without it.
        /// </summary>
        public CaseInvestmentViewModel()
        {
            WorkStruct = new CaseInvestmentCl(this);
            ViewModelName = "CaseInvestment";
        }

        #region Properties
        /// <summary>
        /// This method is used to load the GUI list
        /// </summary>
        public override void Load()
        {
            // Fills the shared list from the record object; what gets read is decided in its
            // LoadList.
            WorkStruct.LoadList(_workList);
        }

        /// <summary>
        /// This indexer returns the viewmodel based on the primary key
        /// </summary>
        /// <param name="index">The primary key of the class</param>
        /// <returns>The requested instance of the viewmodel</returns>
        public override CaseInvestmentCl this[CaseInvestmentCl index]
        {
            get
            {
                // If no entry matches, a new empty record is returned, never null, so callers
                // cannot use null to tell "not found".
                CaseInvestmentCl tempView = new CaseInvestmentCl();
                for (int w = 0; w < _workList.Count; w++)
                {
                    // Matches on the primary key only; the first match wins.
                    if (_workList[w].CaseInvestmentId == index.CaseInvestmentId)
                    {
                        tempView = _workList[w];
                        break;
                    }
                }
                return tempView;
            }
            set
            {
                for (int w = 0; w < _workList.Count; w++)
                {
                    if (_workList[w].CaseInvestmentId == index.CaseInvestmentId)
                    {
                        _workList[w] = value;
                        break;
                    }
                }
            }
        }
        #endregion
        

        #region Methods
        /// <summary>
        /// This method raises the Property changed event and it is caught in
        /// the main viewmodel to set the IsDirty property
        /// </summary>
        public void ListChanged()
        {
            RaisePropertyChanged((nameof(WorkList)));
        }

        /// <summary>
        /// Creates its own sortable list and attaches the given handler, so that handler sees
        /// property changes on the list.
        /// </summary>
        public CaseInvestmentViewModel(PropertyChangedEventHandler pHandler)
        {
            WorkStruct = new CaseInvestmentCl();
            ViewModelName = "CaseInvestment";
            WorkList = new SortableObservableCollection<CaseInvestmentCl>();
            WorkList.AddPropertyHandler(pHandler);
        }

        #endregion
    }
}
