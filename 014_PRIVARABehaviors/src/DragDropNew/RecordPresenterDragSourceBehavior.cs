/*
 * Makes a record presenter a drag source once it finishes initializing. OnAttached only subscribes
 * to Initialized, and all checks run in that handler. Header records are rejected. When
 * ExcludeHeaderDragSource is set, presenters whose DataContext is not a DataRecord, or is one
 * described as a header record, are rejected too. A rejected presenter is simply never registered
 * with DragDropManager, so it cannot start a drag.
 */
using System;
using System.Windows;
using Infragistics.DragDrop;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Behaviors.DragDropNew;

public class RecordPresenterDragSourceBehavior : DragSourceBehavior<RecordPresenter>
{
    public static readonly DependencyProperty ExcludeHeaderDragSourceProperty = DependencyProperty.Register(
        "ExcludeHeaderDragSource",
        typeof(bool),
        typeof(RecordPresenterDragSourceBehavior),
        new PropertyMetadata(false));

    public bool ExcludeHeaderDragSource
    {
        get => (bool)GetValue(ExcludeHeaderDragSourceProperty);
        set => SetValue(ExcludeHeaderDragSourceProperty, value);
    }

    protected override void OnAttached()
    {
        AssociatedObject
            .Initialized += OnAssociatedObjectInitialized;
    }

    private void OnAssociatedObjectInitialized(object sender, EventArgs e)
    {
        var recordPresenter = AssociatedObject;
        if (recordPresenter == null)
        {
            return;
        }

        // disable drag for headers
        if (recordPresenter.IsHeaderRecord)
        {
            return;
        }

        if (ExcludeHeaderDragSource)
        {
            // With the flag on, a presenter whose DataContext is not a DataRecord is also skipped,
            // so only data records can pass.
            var record = recordPresenter.DataContext as DataRecord;
            if (record == null)
            {
                return;
            }

            if (record.Description == "Header record")
            {
                return;
            }
        }

        // DragSource is read only at this moment, so it has to be set before the presenter
        // initializes to take effect.
        if (DragSource != null)
        {
            DragDropManager.SetDragSource(AssociatedObject, DragSource);
        }
    }
}
