/*
 * Twelve token groups, numbered from zero in declaration order.
 */
namespace PRIVARA.ViewModels
{
    public enum TokenGroupType
	{
		CashFormula,
		Static,
		Product,
		StreamCat,
		Stream,
		InvestCat,
		Investment,
		Function,
		Operator,
		Timing,
		Interest,
		MiscModifer
	}
}
