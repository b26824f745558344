/*
 * Gives each non-header row of an Infragistics data grid a tooltip bound to that row's data: when
 * the mouse enters the row, a UcQualProductToolTip set as the row's ToolTip receives the record's
 * data item as its DataContext.
 */
using System;
using System.Windows;
using Infragistics.Windows.DataPresenter;
using JetBrains.Annotations;

namespace PRIVARA.Controls;

/// <summary>
/// Shows the ToolTip with the correct DataContext on MouseEnter
/// </summary>
public class ToolTipBehavior : System.Windows.Interactivity.Behavior<DataRecordPresenter>
{
    [UsedImplicitly]
    protected override void OnAttached()
    {
        // Header rows get no handler, so their tooltip is never rebound.
        if (AssociatedObject.IsHeaderRecord)
        {
            return;
        }

        AssociatedObject.MouseEnter += AssociatedObjectMouseEnter;
    }

    private void AssociatedObjectMouseEnter(object sender, EventArgs e)
    {
        if (AssociatedObject.ToolTip is not UcQualProductToolTip toolTip)
        {
            return;
        }

        if (AssociatedObject.Record is not DataRecord dataRecord) {
            return;
        }

        toolTip.DataContext = dataRecord.DataItem;
    }

}
