using System.Linq;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.ViewModels.GroupEconomics;

namespace PRIVARA.Graphics
{
    public partial class GraphViewModel
    {
        /// <summary>
        /// Shows the curve of a case on the spaghetti plot as selected or not.
        /// </summary>
        public void MarkCaseSelected(GraphProductViewModel product, bool isSelected, int caseId)
        {
            FlexChartControl?.SelectCaseId(product, caseId, isSelected);
        }

        /// <summary>
        /// The user clicked a case curve: add it to or remove it from the selected cases, mark it
        /// on this graph and select the same cases in the group economic case list.
        /// </summary>
        private void ChangeCaseSelectionState(int caseId, bool isSelected)
        {
            var selectedCases = SpaghettiPlotViewModel.Instance.SelectedCases;
            if (isSelected && !selectedCases.Contains(caseId))
            {
                selectedCases.Add(caseId);
            }
            else if (!isSelected)
            {
                selectedCases.Remove(caseId);
            }
            // As in DeselectAllCases, the case curves are those of the first product other than 4.
            GraphProductViewModel product = Products.FirstOrDefault(p => p.ProductId != 4);
            if (product != null)
            {
                MarkCaseSelected(product, isSelected, caseId);
            }
            GroupEconomicsViewModel.Instance.SelectCases(selectedCases);
        }
    }
}
