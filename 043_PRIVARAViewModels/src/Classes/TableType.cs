/*
 * Names eleven kinds of table, numbered from zero in declaration order.
 */
namespace PRIVARA.ViewModels.Classes
{
    public enum TableType
	{
		ModelCashTemplate,
		LinkDate,
		CashFormula,
		ModelDeck,
		ModelDeckSegment,
		TemplateStaticVariable,
		TemplateFolder,
		BalancePool,
		Tranche,
		TrancheSegment,
        Form,
	}
}
