/*
 * Expands each top-level record of a report XamDataGrid as it is initialized, and leaves nested
 * records alone. The grid handlers are virtual, so a subclass can change the expansion rule or
 * react to RecordExpanded, which does nothing here.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.Windows;
using System.Windows.Input;

namespace PRIVARA.Behaviors.Reports;

/// <summary>
///  Behavior to automatically expand the totals row.
/// </summary>
public class TotalRowExpansionBehavior : BehaviorBase<XamDataGrid>
{
	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject.InitializeRecord += AssociatedObjectInitializeRecord;
		AssociatedObject.RecordExpanded += AssociatedRecordExpanded;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject.InitializeRecord -= AssociatedObjectInitializeRecord;
		AssociatedObject.RecordExpanded -= AssociatedRecordExpanded;
	}

	protected virtual void AssociatedRecordExpanded(object sender, RecordExpandedEventArgs e) { }

	protected virtual void AssociatedObjectInitializeRecord(object sender, InitializeRecordEventArgs e)
	{
		// Only expand the summary record
		if (e.Record.NestingDepth != 0)
			return;

		// Depth 0 is the root level, so records nested inside it keep their default expansion
		// state.
		e.Record.IsExpanded = true;
	}

	protected virtual void AssociatedMouseDown(object sender, MouseButtonEventArgs e)
	{
		MessageBox.Show("click");
	}
}
