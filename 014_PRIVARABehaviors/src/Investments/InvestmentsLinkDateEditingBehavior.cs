/*
 * Hands GridLinkDateEditingBehavior the link date of a CaseInvestmentCl and asks it to cancel
 * whenever that link date's IsOpen flag is set.
 */
using System.Windows.Controls;
using PRIVARA.Behaviors.IGGrid;
using PRIVARA.ViewModels;

namespace PRIVARA.Behaviors.Investments;

public class InvestmentsLinkDateEditingBehavior : GridLinkDateEditingBehavior<CaseInvestmentCl>
{
	#region Methods
	protected override bool Cancel(CaseInvestmentCl viewModel)
	{
		return viewModel.LinkDate.IsOpen;
	}
	protected override CorpLinkDateCl GetLinkDate(CaseInvestmentCl viewModel)
	{
		return viewModel.LinkDate;
	}
	#endregion Methods
}
