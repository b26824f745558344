/*
 * Makes a record presenter a drop target once it finishes initializing. OnAttached only subscribes
 * to Initialized, and all checks run in that handler. Header records are rejected. When
 * ExcludeDropInHeader is set, presenters whose DataContext is not a DataRecord, or is one
 * described as a header record, are rejected too. A rejected presenter never gets a drop target.
 */
using System;
using System.Windows;
using Infragistics.DragDrop;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Behaviors.DragDropNew;

public class RecordPresenterDropTargetBehavior : DropTargetBehavior<RecordPresenter>
{
    public static readonly DependencyProperty ExcludeDropInHeaderProperty = DependencyProperty.Register(
        "ExcludeDropInHeader",
        typeof(bool),
        typeof(RecordPresenterDropTargetBehavior),
        new PropertyMetadata(false));

    public bool ExcludeDropInHeader
    {
        get => (bool)GetValue(ExcludeDropInHeaderProperty);
        set => SetValue(ExcludeDropInHeaderProperty, value);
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

        if (ExcludeDropInHeader)
        {
            // With the flag on, any DataContext that is not a DataRecord is skipped as well, not
            // only header records.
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
        
        // DropTarget is read once here, so a value set after initialization is not applied to this
        // presenter.
        if (DropTarget != null)
        {
            DragDropManager.SetDropTarget(AssociatedObject, DropTarget);
        }
    }
}
