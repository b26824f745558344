/*
 * Rewrites clipboard copies taken from the Model Editor's XamDataGrid. In each copied row whose
 * item is a SegmentViewModel marked IsLastSequence, the Months cell is replaced by the EclCellText
 * resource as display text. The handler is hooked on attach and unhooked on detach.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.Windows.Interactivity;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.ModelEditor;

namespace PRIVARA.Behaviors.ModelEditor;

public class ModelEditorCopyBehavior : Behavior<XamDataGrid>
{

	#region Methods
	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject.ClipboardCopying += AssociatedObjectClipboardCopying;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject.ClipboardCopying -= AssociatedObjectClipboardCopying;
	}

	private void AssociatedObjectClipboardCopying(object sender, ClipboardCopyingEventArgs e)
	{
		FieldLayout fieldLayout = AssociatedObject.FieldLayouts["Segments"];
		int fieldIndex = e.GetSourceFieldIndex(fieldLayout.Fields["Months"]);
		// A copy that leaves out the Months column of the Segments layout keeps every value
		// unchanged.
		if (fieldIndex == -1) return;

		var count = e.RecordCount;
		for (var j = 0; j < count; j++)
		{
			var vm = e.GetSourceRecord(j).DataItem as SegmentViewModel;
			if (vm is null || !vm.IsLastSequence || fieldIndex == -1) continue;
			var cvh = e.Values[j, fieldIndex];
			cvh.IsDisplayText = true;
			cvh.Value = UIResources.EclCellText;
		}
	}
	#endregion Methods
}
