/*
 * Makes a single grid cell a drop target. When a drag enters, it packs the dragged data, the
 * cell's field name and the record's data item into one command parameter. A location validator or
 * the command's CanExecute then decides whether the drop is accepted. While the pointer moves, the
 * over-indicator from the cell template is shown, and on drop the command runs with that
 * parameter. The parameter and allowed locations built in DragEnter are reused by DragOver and
 * Drop, so DragEnter has to run first.
 */
using Infragistics.DragDrop;
using Infragistics.Windows.DataPresenter;
using System.Windows;
using PRIVARA.ViewModels.Classes;
using System.Windows.Controls;
using PRIVARA.Core;

namespace PRIVARA.Behaviors.DragDropNew
{
    /// <summary>
    /// Drop behavior for the grid cell presenter.
    /// </summary>
    /// <example>
    /// <i:Interaction.Behaviors>
    ///     <dd:CellDropBehavior
    ///         Command="{Binding DropMemoTextCommand}"
    ///         DropLocation="FullCell"/>
    /// </i:Interaction.Behaviors>
    /// </example>
    public class CellDropBehavior : DropBehaviorBase
    {
        /// <summary>
        /// Cached on the first DragOver and cleared at the end of Drop, so each drag reads the
        /// associated cell presenter again.
        /// </summary>
        private Infragistics.Windows.DataPresenter.CellValuePresenter _presenter;
        /// <summary>
        /// Set by GetDataContext; GetScrollProvider reads its ScrollInfo, so it depends on
        /// GetDataContext having run.
        /// </summary>
        private DataPresenterBase _targetGrid;
        /// <summary>
        /// Built in DragEnter and completed with Location in Drop before it is handed to the
        /// command.
        /// </summary>
        private DropCommandParameterNew _parameter;
        private UIElement _currentIndicator;
        private UIElement _lastIndicator;
        /// <summary>
        /// Last location chosen by ConfigureDropIndicator; Drop copies it into the parameter.
        /// </summary>
        private DropLocation _currentIndicatorPosition;
        /// <summary>
        /// Locations the validator allows for the current parameter; reset to None after each drop.
        /// </summary>
        private DropLocation _validDropLocation;

        #region Methods

        /// <summary>
        /// Looks up the element named OverDropIndicatorName in the cell presenter's control
        /// template; null when the associated element isn't a CellValuePresenter or the template
        /// has no such element.
        /// </summary>
        protected override FrameworkElement GetOverIndicator()
        {
            var cellPresenter = AssociatedObject.AssociatedObject as CellValuePresenter;
            return cellPresenter == null ? null : cellPresenter.Template.FindName(OverDropIndicatorName, cellPresenter) as FrameworkElement;
        }

        /// <summary>
        /// When validation is on, intersects the locations configured on the behavior with those
        /// the validator returned; only the Over case yields an indicator. Example: DropLocation
        /// Above|Over with validator result Over gives the over-indicator, while validator result
        /// Above gives null.
        /// </summary>
        private FrameworkElement ConfigureDropIndicator(CellValuePresenter cellPresenter, DragDropMoveEventArgs e)
        {
            bool dropLocationUp = DropLocation.HasFlag(DropLocation.Above);
            bool dropLocationDown = DropLocation.HasFlag(DropLocation.Below);
            bool dropLocationOver = DropLocation.HasFlag(DropLocation.Over);
            if (ValidateDropLocationsInViewModel && LocationValidator != null)
            {
                dropLocationUp = dropLocationUp && _validDropLocation.HasFlag(DropLocation.Above);
                dropLocationDown = dropLocationDown && _validDropLocation.HasFlag(DropLocation.Below);
                dropLocationOver = dropLocationOver && _validDropLocation.HasFlag(DropLocation.Over);
            }

            FrameworkElement indicator = null;
            if (dropLocationOver)
            {
                indicator = OverIndicator;
                _currentIndicatorPosition = DropLocation.Over;
            }

            return indicator;
        }

        /// <summary>
        /// Returns the data context of the grid that hosts the cell and remembers that grid for
        /// scrolling; null when the associated element isn't a cell presenter.
        /// </summary>
        protected override object GetDataContext()
        {
            var cellPresenter = AssociatedObject.AssociatedObject as CellValuePresenter;
            if (cellPresenter == null)
            {
                return null;
            }

            _targetGrid = cellPresenter.DataPresenter;
            return _targetGrid.DataContext;
        }

        #region Event Handlers

        protected override void DragEnter(DragDropCancelEventArgs e)
        {
            var cellPresenter = AssociatedObject.AssociatedObject as CellValuePresenter;
            if (cellPresenter == null)
            {
                return;
            }

            // The command sees the dragged data, the cell's field name as Arguments and the row's
            // data item as TargetObject.
            _parameter = new DropCommandParameterNew
            {
                Data = e.Data,
                Arguments = cellPresenter.Field.Name,
                TargetObject = cellPresenter.Record.DataItem,
            };

            // Location validation takes precedence over command validation. A validator result of
            // None marks the operation None, which DragOver and Drop then treat as rejected. With
            // neither validation enabled, OperationType is left unchanged.
            if (ValidateDropLocationsInViewModel && LocationValidator != null)
            {
                _validDropLocation = LocationValidator.GetValidLocations(_parameter);

                e.OperationType = _validDropLocation == DropLocation.None ? OperationType.None : OperationType.Move;
            }
            else if (Command != null && ValidateDropInViewModel)
            {
                e.OperationType = Command.CanExecute(_parameter) ? OperationType.Move : OperationType.None;
            }
        }

        protected override void DragOver(DragDropMoveEventArgs e)
        {
            // A rejected drag shows no indicator at all.
            if ((ValidateDropInViewModel || ValidateDropLocationsInViewModel) && e.OperationType == OperationType.None)
            {
                return;
            }

            // While the grid auto-scrolls, the indicator is hidden and nothing else happens on
            // this move.
            if (Scrolling)
            {
                CollapseElement(_currentIndicator);
                return;
            }

            if (_presenter == null)
            {
                _presenter = AssociatedObject.AssociatedObject as CellValuePresenter;
            }

            // Shows the newly chosen indicator and hides the previous one only when it differs, so
            // the same element isn't toggled off and on during every move.
            _currentIndicator = ConfigureDropIndicator(_presenter, e);
            if (_currentIndicator != null)
            {
                _currentIndicator.Visibility = Visibility.Visible;
            }

            if (_currentIndicator != _lastIndicator && _lastIndicator != null)
            {
                _lastIndicator.Visibility = Visibility.Collapsed;
            }

            _lastIndicator = _currentIndicator;
        }

        protected override void DragLeave(DragDropEventArgs e)
        {
            e.OperationType = OperationType.None;
            CollapseElement(_currentIndicator);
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
            // Same rejection check as DragOver; a rejected drop neither runs the command nor
            // clears any state.
            if ((ValidateDropInViewModel || ValidateDropLocationsInViewModel) && e.OperationType == OperationType.None)
            {
                return;
            }

            CollapseElement(_currentIndicator);

            // The location comes from the last DragOver; the validator result is cleared for the
            // next drag.
            _parameter.Location = _currentIndicatorPosition;
            _validDropLocation = DropLocation.None;

            if (Command != null)
            {
                Command.Execute(_parameter);
            }

            _presenter = null;
        }

        /// <summary>
        /// Wraps the hosting grid's ScrollInfo, relying on _targetGrid having been set by
        /// GetDataContext.
        /// </summary>
        public override IDragScrollProvider GetScrollProvider() => new ScrollInfoDragScrollProvider(_targetGrid.ScrollInfo);
        #endregion

        #endregion
    }
}
