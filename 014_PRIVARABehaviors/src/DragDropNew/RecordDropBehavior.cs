using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Infragistics.DragDrop;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;

using Point = System.Windows.Point;

namespace PRIVARA.Behaviors.DragDropNew;

/// <summary>
/// Works for records only.
/// For cells, use <see cref="CellPresenterDropBehavior"/>.
/// </summary>
public class RecordDropBehavior : DropBehaviorBase
{
    /*
    PREVIOUS ISSUE
    When you drag and drop the highlighted line is placed sometime in the wrong place when the grid has been scrolled

    -------------
    SOLUTION RULES
    When overIndicator perfect Rule
    Always refer to the _targetGrid.ScrollInfo.ScrollOwner.Content not the canvas inside the resource

    ===============================
    EXPLAINATION OF WHY RULE
    When you scroll the grid, the scroll operation is applied to the decentant of the _targetGrid.ScrollInfo.ScrollOwner.Content not the canvas of the indicator
    If you use the indicator and its hight then its height not correct don't user its hight

    */

    public static readonly DependencyProperty DropIndicatorIsInRecordProperty = DependencyProperty.Register(
        "DropIndicatorIsInRecord",
        typeof(bool),
        typeof(RecordDropBehavior),
        new PropertyMetadata(false));

    public bool DropIndicatorIsInRecord
    {
        get => (bool)GetValue(DropIndicatorIsInRecordProperty);
        set => SetValue(DropIndicatorIsInRecordProperty, value);
    }


    public static readonly DependencyProperty ShowDropIndicatorOverRootRecordProperty = DependencyProperty.Register(
        "ShowDropIndicatorOverRootRecord",
        typeof(bool),
        typeof(RecordDropBehavior),
        new PropertyMetadata(false));

    public bool ShowDropIndicatorOverRootRecord
    {
        get => (bool)GetValue(ShowDropIndicatorOverRootRecordProperty);
        set => SetValue(ShowDropIndicatorOverRootRecordProperty, value);
    }


    /// <summary>
    /// Set by GetDataContext; every other member that uses it assumes that call ran first, so it is
    /// null until a data context has been resolved from a RecordPresenter.
    /// </summary>
    private DataPresenterBase _targetGrid;
    private DropCommandParameterNew _parameter;
    private UIElement _currentIndicator;
    /// <summary>
    /// Static so that the indicator shown by one record's behavior is collapsed when another
    /// record's behavior shows its own; only one indicator stays visible across all instances.
    /// </summary>
    private static UIElement _lastIndicator;
    /// <summary>
    /// Static marker of the indicator shown by the latest DragOver; DragLeave clears it and its
    /// deferred check compares against it to see whether a later DragOver took over the same
    /// indicator.
    /// </summary>
    private static UIElement _globalIndicator;

    private DropLocation _currentIndicatorPosition;
    private DropLocation _validDropLocation;
    private bool _isHeader;

    /// <summary>
    /// When DropIndicatorIsInRecord is set the indicator is looked up in the record's own template,
    /// otherwise in the grid's template; a non-record associated element falls back to the grid.
    /// </summary>
    private FrameworkElement GetIndicator(string indicatorName)
    {
        if (DropIndicatorIsInRecord)
        {
            var recordPresenter = AssociatedObject.AssociatedObject as RecordPresenter;
            if (recordPresenter != null)
            {
                return recordPresenter.Template.FindName(indicatorName, recordPresenter) as FrameworkElement;
            }
        }

        return _targetGrid.Template.FindName(indicatorName, _targetGrid) as FrameworkElement;
    }

    protected override FrameworkElement GetAboveIndicator()
    {
        return GetIndicator(AboveDropIndicatorName);
    }

    protected override FrameworkElement GetBelowIndicator()
    {
        return GetIndicator(BelowDropIndicatorName);
    }

    protected override FrameworkElement GetOverIndicator()
    {
        return GetIndicator(OverDropIndicatorName);
    }


    /// <summary>
    /// Chooses the above, below or over indicator from the mouse position and positions it in grid
    /// coordinates. Returns null, and sets DropNotAllowed, when no allowed location fits.
    /// </summary>
    private FrameworkElement ConfigureDropIndicator(FrameworkElement recordPresenter, DragDropMoveEventArgs e)
    {
        // Get Drop Location Flags
        // ----------------------------------------------
        var allowDropAbove = DropLocation.HasFlag(DropLocation.Above);
        var allowDropBelow = DropLocation.HasFlag(DropLocation.Below);
        var allowDropOver = DropLocation.HasFlag(DropLocation.Over);

        // The view model's valid locations can only narrow the locations allowed on the behavior,
        // never widen them.
        if (ValidateDropLocationsInViewModel && LocationValidator != null)
        {
            allowDropAbove = allowDropAbove && _validDropLocation.HasFlag(DropLocation.Above);
            allowDropBelow = allowDropBelow && _validDropLocation.HasFlag(DropLocation.Below);
            allowDropOver = allowDropOver && _validDropLocation.HasFlag(DropLocation.Over);
        }

        // Determine where to place indicator
        // ----------------------------------------------
        FrameworkElement indicator = null;

        var mousePos = e.GetPosition(recordPresenter);
        var localOrigin = recordPresenter.TranslatePoint(new Point(), _targetGrid);

        // Height of the top and bottom bands; for example a fraction of 0.25 on a 40 pixel row
        // gives 10, so Y up to 10 means above and Y from 30 means below.
        var topBottomPtPercentage = AblrWithOnTopPercentage * recordPresenter.ActualHeight;
        if (allowDropAbove && mousePos.Y <= topBottomPtPercentage)
        {
            indicator = AboveIndicator;
            // An in-record border indicator is not positioned on a canvas; its bottom border width
            // is moved to the top edge so the line shows above the row.
            if (DropIndicatorIsInRecord && indicator is Border borderInd)
            {
                if (borderInd.BorderThickness.Bottom > 0)
                {
                    borderInd.BorderThickness = new Thickness(0, borderInd.BorderThickness.Bottom, 0, 0);
                }
            }
            else
            {
                // Offset by 2 so the marker straddles the row's top edge.
                Canvas.SetTop(indicator, localOrigin.Y - 2);
            }

            _currentIndicatorPosition = DropLocation.Above;
        }
        else if (allowDropBelow && mousePos.Y >= recordPresenter.ActualHeight - topBottomPtPercentage)
        {
            indicator = BelowIndicator;
            Canvas.SetTop(indicator, localOrigin.Y + recordPresenter.ActualHeight - 2);
            _currentIndicatorPosition = DropLocation.Below;
        }
        else if (allowDropOver)
        {
            indicator = OverIndicator;
            indicator.Height = recordPresenter.ActualHeight;
            Canvas.SetTop(indicator, localOrigin.Y);
            _currentIndicatorPosition = DropLocation.Over;
        }
        else if (!allowDropOver)
        {
            e.OperationType = OperationType.DropNotAllowed;
        }

        // place indicator
        // -----------------------
        if (indicator != null)
        {
            //  Resize indicator to fit data - if necessary
            var ancestor = _targetGrid.ScrollInfo.ScrollOwner;
            var clientSize = (FrameworkElement)ancestor.Content;
            var width = clientSize.ActualWidth;
            var height = clientSize.ActualHeight;
            var top = Canvas.GetTop(indicator);
            // Trims the indicator so it does not run past the bottom of the visible content; for
            // example top 380, height 40 and content height 400 gives a height of 20.
            if (top + indicator.ActualHeight > height)
            {
                indicator.Height = indicator.Height - (top + indicator.ActualHeight - height);
            }

            Canvas.SetLeft(indicator, localOrigin.X);
            // Stretches the indicator from the row's left edge to the right edge of the content.
            indicator.Width = width - localOrigin.X;
        }

        return indicator;
    }

    protected override object GetDataContext()
    {
        var recordPresenter = AssociatedObject.AssociatedObject as RecordPresenter;
        if (recordPresenter == null)
        {
            return null;
        }

        // Caches the grid that ConfigureDropIndicator, GetIndicator and GetScrollProvider rely on.
        _targetGrid = recordPresenter.DataPresenter;

        return _targetGrid.DataContext;
    }

    protected override void DragEnter(DragDropCancelEventArgs e)
    {
        // get extra information for command parameter
        // -----------------------------------
        var recordPresenter = AssociatedObject.AssociatedObject as RecordPresenter;
        if (recordPresenter == null)
        {
            return;
        }

        object targetObject = null;
        if (recordPresenter is DataRecordPresenter dataRecordPresenter)
        {
            targetObject = dataRecordPresenter.DataRecord.DataItem;
        }
        else if (recordPresenter is GroupByRecordPresenter)
        {
            if (recordPresenter.Record is GroupByRecord record)
            {
                targetObject = record.Value;
            }
        }

        // Header rows reject the drop here, and DragOver and Drop also return early for them.
        _isHeader = recordPresenter.IsHeaderRecord;
        e.OperationType = _isHeader ? OperationType.DropNotAllowed : OperationType.Move;

        _parameter = new DropCommandParameterNew
        {
            Data = e.Data,
            TargetObject = targetObject
        };

        // Call command's CanExecute, pass parameter
        // if view model validates drop locations the allowed drop type is determined by asking it the valid locations
        // ------------------------------------------
        if (ValidateDropLocationsInViewModel && LocationValidator != null)
        {
            // The valid locations are fetched once per enter and reused by every DragOver until
            // Drop resets them.
            _validDropLocation = LocationValidator.GetValidLocations(_parameter);

            if (Command != null)
            {
                e.OperationType = Command.CanExecute(_parameter)
                    ? (_validDropLocation == DropLocation.None ? OperationType.DropNotAllowed : OperationType.Move)
                    : OperationType.DropNotAllowed;
            }
            else
            {
                e.OperationType = _validDropLocation == DropLocation.None ? OperationType.DropNotAllowed : OperationType.Move;
            }
            return;
        }

        // otherwise ask the view model whether dropping location/data is valid
        // ------------------------------------------
        if (Command != null && ValidateDropInViewModel)
        {
            e.OperationType = Command.CanExecute(_parameter) ? OperationType.Move : OperationType.DropNotAllowed;
        }
    }

    protected override void DragOver(DragDropMoveEventArgs e)
    {
        // Show indicator
        // -----------------------------

        // do not show indicator if command parameters are invalid
        if ((ValidateDropInViewModel || ValidateDropLocationsInViewModel) && e.OperationType == OperationType.DropNotAllowed)
        {
            return;
        }

        // do not show indicator if drop target belongs to record header or drag data belongs to header
        if (_isHeader)
        {
            return;
        }


        // While auto-scrolling, row positions change under the indicator, so it is hidden rather
        // than left in a stale place.
        if (Scrolling)
        {
            CollapseElement(_currentIndicator);
            _globalIndicator = null;
            return;
        }

        // This is for surditors where a record inside a detal record finds its root record
        // and we use that to show indicator around, this is the base or normal code
        var recordPresenter = AssociatedObject.AssociatedObject as RecordPresenter;
        if (ShowDropIndicatorOverRootRecord && recordPresenter != null)
        {
            // Walks up to the topmost parent so nested records draw the indicator around the root
            // record; if the root has no presenter, the record's own presenter is kept.
            if (recordPresenter.Record.ParentRecord != null)
            {
                var rootRecord = recordPresenter.Record.ParentRecord;
                while (rootRecord.ParentRecord != null)
                {
                    rootRecord = rootRecord.ParentRecord;
                }

                var rp = RecordPresenter.FromRecord(rootRecord);
                if (rp != null)
                {
                    recordPresenter = rp;
                }
            }
        }

        if (recordPresenter == null)
        {
            return;
        }

        _currentIndicator = ConfigureDropIndicator(recordPresenter, e);
        _globalIndicator = _currentIndicator;

        if (_currentIndicator != null)
        {
            _currentIndicator.Visibility = Visibility.Visible;
        }

        // Hides the indicator shown earlier by this or another instance once a different one is
        // shown.
        if (_lastIndicator != null && _currentIndicator != _lastIndicator)
        {
            _lastIndicator.Visibility = Visibility.Collapsed;
        }

        _lastIndicator = _currentIndicator;

    }

    protected override void DragLeave(DragDropEventArgs e)
    {
        e.OperationType = OperationType.DropNotAllowed;
        _globalIndicator = null;
        
        // Moving between nested records of one root raises leave then over on the same indicator;
        // the collapse is deferred at background priority so a following DragOver can reclaim it
        // and avoid a flicker.
        if (ShowDropIndicatorOverRootRecord)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (_globalIndicator != _currentIndicator)
                {
                    CollapseElement(_currentIndicator);
                }
            }));
        }
        else
        {
            CollapseElement(_currentIndicator);
        }
    }

    protected override void DragCancel(DragDropEventArgs e)
    {
        CollapseElement(_currentIndicator);
    }

    protected override void DragEnd(DragDropEventArgs e)
    {
        CollapseElement(_currentIndicator);
    }


    protected override void Drop(DropEventArgs e)
    {
        // Allow command to run if OperationType > None
        // ---------------------------
        
        // command will not run if parameters are invalid
        if ((ValidateDropInViewModel || ValidateDropLocationsInViewModel) && e.OperationType == OperationType.DropNotAllowed)
        {
            return;
        }

        // command will not run against header record/drag data
        if (_isHeader)
        {
            return;
        }

        // collapse indicator (hide it)
        CollapseElement(_currentIndicator);

        // add location to parameter
        // ---------------------------
        _parameter.Location = _currentIndicatorPosition;

        // reset validdrop location
        _validDropLocation = DropLocation.None;

        // Exucute command
        // --------------------
        try
        {
            Command?.Execute(_parameter);
        }
        catch (Exception)
        {
        }
        
    }

    public override IDragScrollProvider GetScrollProvider()
    {
        return new ScrollInfoDragScrollProvider(_targetGrid.ScrollInfo);
    }
}
