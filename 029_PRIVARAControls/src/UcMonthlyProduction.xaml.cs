/*
 * Two production editors that differ only in the editor type passed to UcProductionEditor and the
 * incremental lock category attached to the control.
 */
using System.Windows.Controls;
using PRIVARA.Behaviors;
using PRIVARA.Common;


namespace PRIVARA.Controls
{
    public class UcDailyProduction : UcProductionEditor
	{
		public UcDailyProduction()
			: base(ProductionEditorTypeEnum.Daily)
		{
			PRIVARA.Behaviors.IncrementalLock.SetLockType(this, StaticIncrementalPropertyEnum.DailyData);
		}
	}

	public class UcMonthlyProduction : UcProductionEditor
	{
		public UcMonthlyProduction()
			: base(ProductionEditorTypeEnum.Monthly)
		{
			PRIVARA.Behaviors.IncrementalLock.SetLockType(this, StaticIncrementalPropertyEnum.MonthlyHistory);
		}
	}
}
