/*
 * Vetoes cell editing in the Model Editor grid when edit mode starts, using the cell's field
 * layout key and field name. A model's CapValue can be edited only for price or expense deck
 * types. A segment's StartDate is locked for any sequence after the first while its link date is
 * linked.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.Windows.Interactivity;
using PRIVARA.Common;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.ModelEditor;

namespace PRIVARA.Behaviors.ModelEditor;

public class ModelEditorEditingRestrictionsBehavior : Behavior<XamDataGrid>
{
	#region Methods
	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject.EditModeStarting += AssociatedObjectEditModeStarting;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject.EditModeStarting -= AssociatedObjectEditModeStarting;
	}

	private void AssociatedObjectEditModeStarting(object sender, EditModeStartingEventArgs e)
	{
		var fieldName = e.Cell.Field.Name;
		var key = e.Cell.Record.FieldLayout.Key.ToString();

		if (key == "Models" && fieldName == "CapValue")
		{
			// A row whose item is not the expected type leaves the event as it is, so editing goes
			// ahead.
			if (e.Cell.Record.DataItem is not ModelDeckModelsCl model) return;
			e.Cancel = model.DeckTypesId != (int)DeckTypesEnum.Deck_Price && model.DeckTypesId != (int)DeckTypesEnum.Deck_Expense;
		}
		else if (key == "Segments" && fieldName == "StartDate")
		{
			if (e.Cell.Record.DataItem is not SegmentViewModel segment) return;
			// Only the first sequence should be edited when linking
			e.Cancel = segment.LinkDate.IsLinkDate && segment.Sequence > 1;
		}
	}

	#endregion Methods
}
