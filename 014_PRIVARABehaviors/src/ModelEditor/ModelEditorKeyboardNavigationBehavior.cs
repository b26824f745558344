/*
 * Narrows which Model Editor cells keyboard navigation may activate. A model's AdjustedCapValue is
 * skipped unless its deck type is price or expense. Any other cell is reachable when its field
 * allows editing, and the shifted variant also requires a segment row.
 */
using Infragistics.Windows.DataPresenter;
using PRIVARA.Behaviors.IGGrid;
using PRIVARA.Common;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.ModelEditor;

namespace PRIVARA.Behaviors.ModelEditor
{
    public class ModelEditorKeyboardNavigationBehavior : KeyboardNavigationBehavior
	{
		#region Methods

		protected override bool CellIsActivatable(Cell cell)
		{
			if (cell.Record.DataItem is ModelDeckModelsCl vm && cell.Field.Name == "AdjustedCapValue")
			{
				if (vm.DeckTypesId != (int)DeckTypesEnum.Deck_Price && vm.DeckTypesId != (int)DeckTypesEnum.Deck_Expense) return false;
			}
			return cell.Field.AllowEditResolved;
		}

		protected override bool CellIsShiftActivatable(Cell cell)
		{
			// Only allow editing for model segment
			return cell.Record.DataItem is SegmentViewModel && cell.Field.AllowEditResolved;
		}
		#endregion Methods
	}
}
