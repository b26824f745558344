using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    /// <remarks/>
    public class CaseMonthlyProductionViewModel : PhdBaseViewModel<CaseMonthlyProductionCl>
    {
        public CaseMonthlyProductionViewModel()
        {
            WorkStruct = new CaseMonthlyProductionCl();
            ViewModelName = "CaseMonthlyProduction";
        }

        #region Properties
        /// <summary>
        /// This method is used to load the GUI list
        /// </summary>
        public override void Load()
        {
            // Reads every record through the record object, not only those of one product.
            WorkStruct.LoadList(_workList);
        }

        /// <summary>
        /// This indexer returns the viewmodel based on the primary key
        /// </summary>
        /// <param name="index">The primary key of the class</param>
        /// <returns>The requested instance of the viewmodel</returns>
        public override CaseMonthlyProductionCl this[CaseMonthlyProductionCl index]
        {
            get
            {
                // A miss returns a new empty record instead of null.
                CaseMonthlyProductionCl tempView = new CaseMonthlyProductionCl();
                // Matches on the primary key; the first match wins.
                foreach (CaseMonthlyProductionCl view in _workList.Where(t => t.CaseMonthlyProductionId == index.CaseMonthlyProductionId))
                {
                    tempView = view;
                    break;
                }
                return tempView;
            }

            set
            {
                int position = _workList.IndexOf(this[index]);
                if (position >= 0)
                {
                    _workList[position] = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// This method is used to load the GUI list for one product
        /// </summary>
        /// <param name="pProd">The product whose records are loaded</param>
        public void Load(int pProd)
        {
            // Limits the list to the given product's records.
            WorkStruct.Load(_workList, pProd);
        }
    }
}
