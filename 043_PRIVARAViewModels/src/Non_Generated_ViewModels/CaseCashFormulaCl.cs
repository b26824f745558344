/*
 * Holds a ListCollectionView of formula tokens and a search string as plain settable properties;
 * the search string setter only stores the value and raises no change notification.
 */
using System.Windows.Data;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels.Non_Generated_ViewModels
{
    public class CaseCashFormulaCl : PhdBaseCl<CaseCashFormulaCl>
    {
        private string _searchString;

        public ListCollectionView FormulaTokens { get; set; }

        public string SearchString
        {
            get { return _searchString; }
            set 
            { 
                _searchString = value; 
            }
        }

        public CaseCashFormulaCl(CurrentCaseCl pCase)
        {
        }

        public void AddCashTemplate()
        {
        }

        public void DeleteCashTemplate()
        {
        }
    }
}
