/*
 * Lets a press on an already selected record in a DataPresenter grid start a drag instead of
 * resetting the selection, and reduces the selection to that record on a click that does not move.
 * Static class handlers for left button down and up run for every DataPresenterBase. They find the
 * behavior attached to the sender through a shared dictionary, which is filled in OnAttached and
 * emptied in OnDetaching. Down marks the event handled and remembers the record presenter and
 * point. Up, at the same point, clears the grid's selection and selects that presenter. Records
 * whose field layout key is listed in ExcludedFieldLayouts are ignored.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.GridEditor;

namespace PRIVARA.Behaviors.DragDropNew;

/// <summary>
/// The behaviors scope is XamGrids only
/// </summary>
public class XamGridsAllowDragBehavior : Behavior<DataPresenterBase>
{
    #region Static

    /// <summary>
    /// One entry per grid; a second behavior attached to the same grid is not added, so the first
    /// one keeps handling that grid.
    /// </summary>
    private static readonly Dictionary<DataPresenterBase, XamGridsAllowDragBehavior> AssociativeObjects =
        new Dictionary<DataPresenterBase, XamGridsAllowDragBehavior>();


    public static readonly DependencyProperty ExcludedFieldLayoutsProperty = DependencyProperty.Register(
        "ExcludedFieldLayouts",
        typeof(string),
        typeof(XamGridsAllowDragBehavior),
        new PropertyMetadata(null, OnExcludedFieldLayoutsChanged));

    /// <summary>
    /// Class handlers fire for every DataPresenterBase in the application, attached or not, which
    /// is why both handlers first filter through AssociativeObjects.
    /// </summary>
    static XamGridsAllowDragBehavior()
    {
        System.Windows.EventManager.RegisterClassHandler(typeof(DataPresenterBase), UIElement.MouseLeftButtonDownEvent,
            new MouseButtonEventHandler(OnDataPresenterBaseMouseLeftButtonDown));

        System.Windows.EventManager.RegisterClassHandler(typeof(DataPresenterBase), UIElement.MouseLeftButtonUpEvent,
           new MouseButtonEventHandler(OnDataPresenterBaseMouseLeftButtonUp));
    }

    #endregion

    #region Fields

    /// <summary>
    /// Set only when a down press is consumed; the up handler needs it together with
    /// _mouseDownPoint and clears it after reselecting.
    /// </summary>
    private DataRecordPresenter _mouseDownDataRecordPresenter;
    private Point _mouseDownPoint;
    private readonly IList<string> _excludedFieldLayouts;

    #endregion

    #region Ctor

    public XamGridsAllowDragBehavior()
    {
        _excludedFieldLayouts = new List<string>();
    }

    #endregion

    #region Framework behavior

    protected override void OnAttached()
    {
        base.OnAttached();

        if (!AssociativeObjects.ContainsKey(AssociatedObject))
        {
            AssociativeObjects.Add(AssociatedObject, this);
        }


    }

    protected override void OnDetaching()
    {
        if (AssociativeObjects.ContainsKey(AssociatedObject))
        {
            AssociativeObjects.Remove(AssociatedObject);
        }

        base.OnDetaching();
    }

    #endregion

    private static void OnExcludedFieldLayoutsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var sourceControl = d as XamGridsAllowDragBehavior;

        if (sourceControl == null)
        {
            return;
        }

        if (sourceControl._excludedFieldLayouts == null)
        {
            return;
        }

        sourceControl._excludedFieldLayouts.Clear();
        // The value is a comma separated list of field layout keys; blank entries are dropped and
        // the rest trimmed, so "A, ,B" gives A and B. A null value leaves the list empty.
        var allExcluded = (e.NewValue?.ToString() ?? string.Empty).Split(',');

        foreach (var exclude in allExcluded)
        {
            if (!string.IsNullOrWhiteSpace(exclude))
            {
                sourceControl._excludedFieldLayouts.Add(exclude.Trim());
            }
        }
    }

    public string ExcludedFieldLayouts
    {
        get => (string)GetValue(ExcludedFieldLayoutsProperty);
        set => SetValue(ExcludedFieldLayoutsProperty, value);
    }

    private static void OnDataPresenterBaseMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var sourceControl = sender as DataPresenterBase;

        if (sourceControl == null || !AssociativeObjects.ContainsKey(sourceControl!))
        {
            return;
        }

        var allowDrag = AssociativeObjects[sourceControl];
        if (allowDrag == null)
        {
            return;
        }

        // Presses are ignored on a grid whose CaseLock MustDisable value is set, unless the
        // current user is in single-user mode.
        if (CaseLock.GetMustDisable(sourceControl) && !CurrentUserClass.Instance.InSingleUser)
        {
            return;
        }

        allowDrag.OnAssociatedObjectMouseLeftButtonDown(sender, e);
    }

    private void OnAssociatedObjectMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (!Equals(AssociatedObject, sender))
        {
            return;
        }

        // Shift presses pass through untouched so the grid's own range selection runs.
        if (PHDWinWPFHelper.ShiftKeyIsDown)
        {
            return;
        }

        if (!(e.OriginalSource is DependencyObject source))
        {
            return;
        }

        // The press must fall inside a DataRecordPresenter whose field layout key is not in the
        // excluded list; the match is exact against the trimmed keys.
        if (Infragistics.Windows.Utilities.GetAncestorFromType(source, typeof(DataRecordPresenter), true) is not DataRecordPresenter record ||
            _excludedFieldLayouts.Contains(record.FieldLayout.Key.ToString()))
        {
            return;
        }

        // When the row's own IsSelected column is true, the press is consumed. With Control held,
        // both the record and the column are cleared. Otherwise nothing changes, so the selection
        // survives for a drag. A row with the column false falls through to the checks below.
        if (record.DataRecord.DataItem is DataRowView dataRecordView && dataRecordView.Row != null && DataGridHelper.HasColumn(dataRecordView.Row, "IsSelected") ||
            record.IsSelected)
        {
            var dataRecord = (record.DataRecord.DataItem as DataRowView);
            if (dataRecord != null)
            {
                if (DataGridHelper.HasColumn(dataRecord.Row, "IsSelected"))
                {
                    var isSelected = (record.DataRecord.DataItem as DataRowView)?.Row["IsSelected"];
                    if (isSelected is bool selected && selected)
                    {
                        if (PHDWinWPFHelper.ControlKeyIsDown)
                        {
                            record.DataRecord.IsSelected = false;
                            (record.DataRecord.DataItem as DataRowView).Row["IsSelected"] = false;
                        }

                        e.Handled = true;
                        return;
                    }
                }
            }
        }

        // Control presses reaching this point are left to the grid for its toggle selection.
        if (PHDWinWPFHelper.ControlKeyIsDown)
        {
            return;
        }

        var cell = Infragistics.Windows.Utilities.GetAncestorFromType(source, typeof(CellValuePresenter), true) as CellValuePresenter;

        // Propagation may be stopped only for a press on a cell that cannot be edited, or on an
        // editable cell whose click action is neither SelectRecord nor EnterEditModeIfAllowed. A
        // press outside any cell gives false.
        var allowCheckPropagation = cell != null &&
                                    (!cell.IsEditingAllowed ||
                                     cell.IsEditingAllowed && cell.Field.Settings.CellClickAction != CellClickAction.SelectRecord &&
                                     cell.Field.Settings.CellClickAction != CellClickAction.EnterEditModeIfAllowed);

        // Consumed only if the record or one of its cells is already selected, so a press on an
        // unselected record selects it the normal way.
        e.Handled = record.DataRecord.Cells != null && (record.DataRecord.IsSelected || record.DataRecord.Cells.Any(x => x.IsSelected)) &&
                    allowCheckPropagation;

        if (!e.Handled)
        {
            return;
        }

        // Stored relative to the grid so the up handler can compare positions in the same
        // coordinates.
        _mouseDownPoint = e.GetPosition(AssociatedObject);
        _mouseDownDataRecordPresenter = record;
    }

    private static void OnDataPresenterBaseMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        var sourceControl = sender as DataPresenterBase;

        if (sourceControl == null || !AssociativeObjects.ContainsKey(sourceControl!))
        {
            return;
        }

        var allowDrag = AssociativeObjects[sourceControl];
        allowDrag?.OnAssociatedObjectMouseLeftButtonUp(sender, e);
    }

    private void OnAssociatedObjectMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (!Equals(AssociatedObject, sender))
        {
            return;
        }

        if (PHDWinWPFHelper.ControlKeyIsDown || PHDWinWPFHelper.ShiftKeyIsDown)
        {
            return;
        }

        if (_mouseDownDataRecordPresenter == null)
        {
            return;
        }

        // Points must be exactly equal; any movement between down and up, however small, counts as
        // a drag and keeps the multi-selection.
        if (!e.GetPosition(AssociatedObject).Equals(_mouseDownPoint))
        {
            return;
        }

        // Record and cell selection are both cleared before selecting the pressed record, so a
        // plain click on a selected record leaves it as the single selection.
        AssociatedObject.SelectedItems.Records.Clear();
        AssociatedObject.SelectedItems.Cells.Clear();
        _mouseDownDataRecordPresenter.IsSelected = true;
        _mouseDownDataRecordPresenter = null;
    }
}
